/*
 * Declares the enumerations shared across the game, grouped by region: room, mode and player
 * setup, buttons and animation effects, gameplay events and expressions, camera, dice, cards,
 * disconnection, acknowledgements, levels and tiles. Members without explicit numbers count up
 * from zero in declaration order, so inserting or reordering them shifts the values of those after
 * them.
 */
namespace Config
{
    public enum RoomType
    {
        OFFLINE, PRIVATE, PUBLIC
    }

    public enum GameMode
    {
        VS_COMPUTER, COMPUTER_VS_COMPUTER, PLAYER_VS_COMPUTER, ONLINE_MULTIPLAYER,
        TEAM_VS_TEAM, PLAY_WITH_FRIENDS_FAMILY, PLAY_WITH_FRIENDS_NORMAL, PLAY_WITH_FRIENDS_TEAM
    }

    public enum GameType
    {
        VS_PLAYER, VS_TEAM
    }

    public enum PlayerColor
    {
        /// <summary>
        /// Numbering starts at 1, so RED is 1, GREEN 2, ORANGE 3 and BLUE 4; no color has the value
        /// 0.
        /// </summary>
        RED = 1, GREEN, ORANGE, BLUE
    }

    public enum NoOfPlayers
    {
        /// <summary>
        /// Each value equals its player count: TWO is 2, THREE 3, FOUR 4.
        /// </summary>
        TWO = 2, THREE, FOUR
    }

    #region GENERAL 

    public enum ButtonType
    {
        NORMAL, LOGOUT, GAME_MODE,LEAVE_ROOM,CLOSE_POPUP,FIRST_TIME_VIEW,GAME_PLAY_CLOSE_POPUP
    }

    #endregion

    #region ANIMATIONS EFFECTS

    public enum Effect
    {
        LEFT_TO_RIGHT, TOP_TO_BOTTOM, RIGHT_TO_LEFT, BOTTOM_TO_TOP,
        POP_IN, POP_OUT, FADE_IN, FADE_OUT, SCALE_IN, SCALE_OUT, FADE_IN_OUT_LOOP, 
        SCALE_OUT_BUTTON, SCALE_IN_BUTTON, SHOW_OBJ, HIDE_OBJ, FILL_IN
    }
    #endregion

    #region GAME PLAY

    public enum Events
    {
        ON_ENABLE,
        ON_POINTER_ENTER,
        ON_POINTER_EXIT
    }

    public enum Expression
    {
        Happy,
        Anger,
        Sad,
        Shok,
        EyeBlink
    }

    public enum Platform
    {
        /// <summary>
        /// Starts at 1, so NORMAL is 1, FB 2, GUEST 3 and APPLE 4, leaving 0 unnamed.
        /// </summary>
        NORMAL = 1, FB, GUEST, APPLE
    }
    #endregion

    #region ENUMS RELATED TO CAMERA

    public enum CameraAnimations
    {
        /// <summary>
        /// IDEAL is -1, so the rest count up from zero: CAMERA_IN is 0 and FOCUS_JAIL_ZONE is 4.
        /// </summary>
        IDEAL = -1,
        CAMERA_IN,
        FOCUS_BULLPIN1,
        FOCUS_BULLPIN2,
        FOCUS_DICE,
        FOCUS_JAIL_ZONE
    }
    #endregion

    #region ENUMS RELATED TO DICE

    public enum DiceType
    {
        REGULAR, SPECIAL
    }

    #endregion

    #region ENUMS RELATED TO CARDS

    public enum DeckColor
    {
        SILVER, GOLD
    }

    public enum ReleaseFromJailOptions
    {
        USE_GOJ_CARD, SKIP_TURN, PAY_TO_BANK, ROLL_DICE
    }

    public enum CardType
    {
        GO_TO_JAIL, GET_OUT_OF_JAIL, MOVE_1_BASE, MOVE_2_BASE, MOVE_3_BASE,
        MOVE_1_SPACE, MOVE_3_SPACE, MOVE_5_SPACE
    }

    /// <summary>
    /// Its integer values do not line up with CardType past MOVE_1_SPACE: MOVE_3_SPACE is 6 there,
    /// but MOVE_3_SPACES is 7 here.
    /// </summary>
    public enum CardUse
    {
        GO_TO_JAIL_ZONE, GET_OUT_OF_JAIL, MOVE_1_BASE, MOVE_2_BASES, MOVE_3_BASES,
        MOVE_1_SPACE, MOVE_2_SPACES, MOVE_3_SPACES, MOVE_5_SPACES
    }
    #endregion

    #region ENUMS RELATED TO USER DISCONNECTION

    public enum PlayerDisconnectionScenarios
    {
        EXIT_GAME, TEMPORARY_DISCONNECTED, PERMANENT_DISCONNECTED
    }

    #endregion

    #region ENUMS RELATED TO ACK

    public enum AckScenario
    {
        START_GAME,
        TILE_TASK_COMPLETED
    }

    #endregion

    #region ENUMS RELATED TO LEVEL

    public enum Level
    {
        BASERUNNER, KILLER
    }

    #endregion

    #region ENUMS RELATED TO TILES

    public enum TileType
    {
        SIMPLE_SPACE, SAFE_ZONE_SPACE, BASE,
        COLLECT_SPACE, JAIL_ZONE_SPACE, TRAVEL_ZONE_SPACE, JAIL_ZONE
    }
    #endregion

}
