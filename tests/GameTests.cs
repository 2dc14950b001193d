/*
 * Plays one full computer-only game with four seats: logs in, finds the mode locked, buys the full
 * version, picks players and colour, then ticks frames until a win or lose screen shows. GAME_SEED
 * 4 seeds UnityEngine.Random through Start, so the winner and the prize repeat; the loop is
 * bounded by two minutes of real time and reports game and real time through the xUnit output
 * helper.
 */
using System.Diagnostics;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// A whole COMPUTER_VS_COMPUTER game with 4 players through the scenes "Main" and "Play".
public class GameTests : GameTest
{
    /// <summary>
    /// xUnit injects this per-test output sink through the constructor; it is written once, with
    /// the timing.
    /// </summary>
    readonly ITestOutputHelper output;

    public GameTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void ComputerVsComputer_FourPlayers_PlaysToAWinner()
    {
        Set("GAME_PLATFORM", "Android");
        // Both are set before LoggedIn, whose Start reads the seed; Android is the store platform
        // that BuyFullVersion needs.
        Set("GAME_SEED", "4");
        int id = LoggedIn();
        Click("Canvas/MainMenu/Play");
        Click("Canvas/GameMode/COMPUTER_VS_COMPUTER");
        // Before the purchase the locked mode shows the lock info box instead of moving on.
        RunUntil(() => Shown("Canvas/LockInfoBox"), "the lock info");
        Click("Canvas/LockInfoBox/Close");
        Click("Canvas/GameMode/Back");
        BuyFullVersion();

        Click("Canvas/MainMenu/Play");
        Click("Canvas/GameMode/COMPUTER_VS_COMPUTER");
        RunUntil(() => Screen == "PlayerSelection", "the players screen");
        Click("Canvas/PlayerSelection/Players/4");
        Click("Canvas/PlayerSelection/Next");
        RunUntil(() => Screen == "ColorSelection", "the colours");
        Click("Canvas/ColorSelection/Join/Button");

        // the game itself, all four seats played by the computer (the user's seat is RED)
        var real = Stopwatch.StartNew();
        // Tick, unlike RunUntil, waits for any web request in flight before each frame, so game
        // time never outruns the server's replies.
        while (!Shown("PlayCanvas/WinScreen") && !Shown("PlayCanvas/LoseScreen"))
        {
            Assert.True(real.Elapsed.TotalSeconds < 120, "no result after " + Time.time + " s of game time");
            Tick();
        }
        output.WriteLine("result after " + Time.time + " s of game time, " + real.Elapsed.TotalSeconds + " s real");
        // with GAME_SEED 4 the user's seat turns KILLER and wins at base 1
        Assert.False(Shown("PlayCanvas/LoseScreen"), "lost: " + (Shown("PlayCanvas/LoseScreen") ? Text("PlayCanvas/LoseScreen/Message") : ""));
        Assert.Equal("Base 1 reached by skuller", Text("PlayCanvas/WinScreen/Message"));
        Assert.Equal("VICTORY OF PLAYER NAME", Text("PlayCanvas/WinScreen/Victory"));
        Assert.Equal("200", Text("PlayCanvas/WinScreen/BucksWon/Amount"));
        // The prize is saved in the background, so the server's record is polled until it holds
        // 200.
        RunUntil(() => Details(id).GetProperty("skullybucks").GetInt32() == 200, "the prize on the server");
    }
}
