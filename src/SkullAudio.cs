/// <summary>
/// The skull's voice clips, in the order of SkullAnimationController.skullAudio; GoodLuck must be
/// first.
/// </summary>
public enum SkullAudio
{
    GoodLuck = 0,
    Laugh,
    ROLL_DICE_AUDIO,
    DRAW_D_CARD,
    GAMBIT_AUDIO,
    AUD_BASERUNNER_ATACK_SKULLER,
    SKULLER_ATTACKE_BASERUNNER,
    MAKE_CHOICE_AUDIO,
    ROLL_DICE_AUDIO12,
    BASERUNNER_ATACK_SKULLER_ON_BASE12,
    G_MAY_GO_AUDIO,
    AUD_PLAYER_EXEMPTED_TO_JAIL
}
