using System;
using System.Linq;
using Config;
using UnityEngine;
using Xunit;
using Player = LorvoNex.Player;

// An offline game as a person starts it from the menu (mode, players, colour), then played through the
// "Play" scene's views; the computer players move by themselves.
public abstract class OfflineGame : GameTest
{
    protected const string Ui = "PlayCanvas/";
    protected const string RollButton = Ui + "RollDiceView/RollDicePanel/RollDice";
    protected const string Dice = Ui + "SelectDiceView/SelectDicePanel/Dice";
    protected const string SilverDeck = Ui + "SelectCardView/SelectCardPanel/SilverDeck";
    protected const string Hold = Ui + "HoldGOJCardView/HoldCardPanel/Hold";
    // what a turn without the wanted die may offer: a deck, the card to keep, a base to buy
    static readonly string[] offers = { SilverDeck, Hold, Ui + "BuyBaseView/BuyBasePanel/Cancel" };

    protected static BoardData Board => BoardData.instance;
    protected static Player Seat(PlayerColor color) => Board.players.Find(p => p.playerColor == color);
    protected static Player Me => Seat(GameModel.instance.myPlayerColor);
    protected static bool MyRoll => Board != null && Board.IsMyUserTurn && Clickable(RollButton);

    protected string waiting;

    protected int NewGame(GameMode mode, int players, PlayerColor colour, int gold = 0, Action<int> menu = null, int skullybucks = 0)
    {
        string name = "player" + Guid.NewGuid().ToString("N").Substring(0, 6);
        int id = NewAccount(name, skullybucks, gold);
        Set("GAME_PLATFORM", "Android");
        LogIn(name);
        if (mode != GameMode.VS_COMPUTER)
            BuyFullVersion();
        menu?.Invoke(id);
        Click("Canvas/MainMenu/Play");
        RunUntil(() => Shown("Canvas/GameMode/" + mode), "the game modes");
        Click("Canvas/GameMode/" + mode);
        RunUntil(() => Shown("Canvas/PlayerSelection/Next"), "the players screen");
        Click("Canvas/PlayerSelection/Players/" + players);
        Click("Canvas/PlayerSelection/Next");
        RunUntil(() => Shown("Canvas/ColorSelection/Join/Button"), "the colours");
        Click("Canvas/ColorSelection/Colors/" + colour);
        Click("Canvas/ColorSelection/Join/Button");
        RunUntil(() => Shown("Canvas/WaitingScreen/SearchText"), "the waiting screen");
        waiting = Text("Canvas/WaitingScreen/SearchText");
        Play(() => Board != null && Board.players.Any(p => p.isActive), "the board");
        return id;
    }

    /// <summary>Runs frames (simulated time only, nothing waits on a server) until the condition holds.</summary>
    protected void Play(Func<bool> condition, string what, float timeout = 120f)
    {
        for (float t = 0f; !condition(); t += Step)
        {
            if (t > timeout)
                Assert.Fail("timed out waiting for " + what + " (turn " + (Board != null ? Board.CurrentPlayerTurn : 0) + ")");
            Tick();
        }
    }

    protected void Wait(float seconds)
    {
        float end = Time.time + seconds;
        Play(() => Time.time >= end, seconds + " s", seconds + 1f);
    }

    /// <summary>Waits for the person's roll after the opening roll, rolling there when asked (the computer players play meanwhile).</summary>
    protected void UntilMyTurn(float timeout = 300f)
    {
        Play(() => Board != null && MyRoll && (!Board.isFirstTurnBattle || RollNow()), "the person's turn", timeout);
    }

    /// <summary>Runs the opening roll, rolling when the person is asked to.</summary>
    protected void OpeningRoll()
    {
        Play(() => Board != null && !Board.isFirstTurnBattle || (MyRoll && RollNow()), "the opening roll");
    }

    protected bool RollNow()
    {
        Click(RollButton);
        return false;
    }

    /// <summary>
    /// The person's turns until a die shows a wanted value: before that die is chosen the piece is placed
    /// by <paramref name="place"/> (given the value); a turn without one moves the piece from position 2
    /// by the smaller die (a card or a base offered on the way is taken or declined). Returns the value chosen.
    /// </summary>
    protected int RollFor(Func<int, bool> wanted, Action<int> place, int turns = 30)
    {
        for (int turn = 0; turn < turns; turn++)
        {
            UntilMyTurn();
            Click(RollButton);
            Play(() => Shown(Dice + "1"), "the choice of a die");
            int die = wanted(Die(1)) ? 1 : wanted(Die(2)) ? 2 : 0;
            if (die > 0)
            {
                int value = Die(die);
                place(value);
                Click(Dice + die);
                return value;
            }
            Place(Me, 2);
            Click(Dice + (Die(1) <= Die(2) ? 1 : 2));
            EndTurn();
        }
        Assert.Fail("no wanted die in " + turns + " turns");
        return 0;
    }

    /// <summary>Until the turn passes, taking a deck or the card offered, declining a base.</summary>
    protected void EndTurn()
    {
        for (string shown = null; Board.IsMyUserTurn; shown = null)
        {
            Play(() => !Board.IsMyUserTurn || (shown = offers.FirstOrDefault(Clickable)) != null, "the end of the turn");
            if (shown != null)
                Click(shown);
        }
    }

    protected static bool Clickable(string path) => Shown(path) && Find(path).GetComponent<UnityEngine.UI.Selectable>().interactable
        && (Find(path).parent.GetComponent<CanvasGroup>() == null || Find(path).parent.GetComponent<CanvasGroup>().interactable);

    /// <summary>A status message shown on the screen.</summary>
    protected static bool Status(string message) =>
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.gameObject.activeInHierarchy && t.text == message);

    /// <summary>The face up of a die at rest, as the game reads it.</summary>
    protected static int Die(int die) => DiceController.ReadDiceValue(DiceController.instance.diceList[die - 1].transform.localEulerAngles);

    /// <summary>Places the person's piece with the others out of its way (on position 63).</summary>
    protected static void Alone(int position)
    {
        foreach (Player p in Board.players.Where(p => p.isActive && p != Me))
            Place(p, 63);
        Place(Me, position);
    }

    /// <summary>Places a piece as a saved game restores it (ReconnectController: index, then the piece on its tile).</summary>
    protected static void Place(Player p, int position, Level level = Level.BASERUNNER)
    {
        if (level == Level.KILLER && p.level != Level.KILLER)
            p.TransformPlayerToKiller(p.myTurnId, false);
        p.currentTileIndex = position - 1;
        p.SetPlayerOnReconnect();
    }
}
