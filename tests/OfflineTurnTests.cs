/*
 * Checks the turn flow of offline games. A tied opening roll is rolled again, and a turn left idle
 * runs the clock out and puts the person out. Pause freezes the clock until resume, exit goes
 * through a confirm box to the lose screen, and a bought character plays alongside three computer
 * players who take their turns alone.
 */
using System.Linq;
using Config;
using UnityEngine;
using Xunit;

// The opening roll's tie, the turn clock and its time-out, pause and exit, and a game with a character.
public class OfflineTurnTests : OfflineGame
{
    [Fact]
    public void OpeningRoll_TieIsRolledAgainByTheTiedPlayers()
    {
        // the first seed from 11 whose opening roll ties (11 with the dice of this writing)
        bool tie = false;
        // Each seed starts a new game with its own prefs folder until one opening roll ties; the
        // same lambda watches the debug text for the tie and rolls for the person when asked.
        for (int seed = 11; !tie; seed++)
        {
            Assert.True(seed < 40, "no tie");
            Set("GAME_SEED", seed.ToString());
            Set("GAME_PREFS_DIR", System.IO.Path.Combine(folder, "prefs" + seed));
            ScreenController.currentScreen = null;
            NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
            Play(() => { tie |= Text(Ui + "DebugText") == "Tie between players : 1,2,"; return !Board.isFirstTurnBattle || (MyRoll && RollNow()); }, "the opening roll");
        }
        var first = Board.players.Where(p => p.isActive).OrderByDescending(p => p.diceValue).ToList();
        // The tie, once rolled again, must end with a strict winner, and that player plays first.
        Assert.True(first[0].diceValue > first[1].diceValue);
        Assert.Equal(first[0].myTurnId, Board.CurrentPlayerTurn);
    }

    [Fact]
    public void TurnLeftToTimeOut_ThePersonIsOutAndLoses()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        UntilMyTurn();
        Wait(1f);
        float clock = Me.turnSkullObj.Clock.fillAmount;
        Wait(5f);
        // The clock's fill grows while the turn goes unplayed, and the lose screen must follow
        // within the 60 s given.
        Assert.True(Me.turnSkullObj.Clock.fillAmount > clock);
        Play(() => Shown(Ui + "LoseScreen/Home"), "the lose screen", 60f);
        Assert.False(Me.isActive);
        Click(Ui + "LoseScreen/Home");
        RunUntil(() => Screen == "MainMenu", "the main menu");
    }

    [Fact]
    public void PauseAndResume_ThenExitFromTheConfirmBox()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        UntilMyTurn();
        Click(Ui + "Pause/PauseButton");
        Assert.True(Shown(Ui + "GamePlayPopups/PauseScreen/Resume"));
        float clock = Me.turnSkullObj.Clock.fillAmount;
        Frames(100);
        // A hundred frames in pause leave the fill unchanged, and resume restores a time scale of
        // 1.
        Assert.Equal(clock, Me.turnSkullObj.Clock.fillAmount);
        Click(Ui + "GamePlayPopups/PauseScreen/Resume");
        Assert.False(Shown(Ui + "GamePlayPopups/PauseScreen"));
        Assert.Equal(1f, Time.timeScale);

        Click(Ui + "Pause/PauseButton");
        Click(Ui + "GamePlayPopups/PauseScreen/Exit");
        Assert.Equal("Do you want to exit current game?", Message);
        Ok();
        Play(() => Shown(Ui + "LoseScreen/Home"), "the lose screen");
        Assert.Equal("Player Left Room In Between", Text(Ui + "LoseScreen/Message"));
        Click(Ui + "LoseScreen/Home");
        RunUntil(() => Screen == "MainMenu", "the main menu");
    }

    [Fact]
    public void PlayersVsComputer_WithABoughtCharacter_ComputerPlayersMoveByThemselves()
    {
        // Gold of 2 is given to the account so that the menu callback, which runs after login and
        // before Play, can buy avatar 2 with gold; the server's account details confirm both the
        // purchase and the avatar in use.
        NewGame(GameMode.PLAYER_VS_COMPUTER, 4, PlayerColor.BLUE, 2, id =>
        {
            Click("Canvas/MainMenu/Characters");
            Click("Canvas/CharacterSelection/Avatars/Avatar_2");
            Click("Canvas/CharacterSelection/BuyButtons/BuyWithGold");
            RunUntil(() => Details(id).GetProperty("purchasedAvatars").GetString() == "2", "the avatar bought");
            Run(1f);
            Click("Canvas/CharacterSelection/Use");
            RunUntil(() => Details(id).GetProperty("currentAvatar").GetInt32() == 2, "the avatar in use");
        });
        Assert.Equal("Waiting for players : 4/4", waiting);
        Assert.True(Me.avtarPlayer.activeSelf);
        Assert.Equal(3, Board.players.Count(p => p.isActive && p.isAIPlayer));
        UntilMyTurn();
        RollFor(v => v < 5, v => Alone(2));
        EndTurn();
        var turns = new System.Collections.Generic.HashSet<int>();
        // Collects every turn id seen until the person's turn comes back; seeing all four ids, 1
        // to 4, shows that each computer player moved.
        Play(() => { turns.Add(Board.CurrentPlayerTurn); return Board.IsMyUserTurn; }, "the computer players' turns");
        Assert.Equal(new[] { 1, 2, 3, 4 }, turns.OrderBy(t => t));
    }
}
