using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class OnlineTests : OnlineTest
{
    public OnlineTests() : base(PaidGuests("A", "B", "C", "D")) { }

    // Random match: two players asking for 2 players meet (the second gets a free colour) and start when
    // the room is full; two asking for a global room start with those present when the countdown ends;
    // one alone in a 3-player room is told the time expired and leaves.
    [Fact]
    public void RandomMatchCountdownAndGlobalRoom()
    {
        Client a = SignIn("A"), b = SignIn("B"), c = SignIn("C"), d = SignIn("D"), e = SignIn("E");
        Online(a, "2", "RED");
        Online(c, "global", "BLUE");
        Online(e, "3", "RED");
        a.WaitScreen("Waiting for players : 1/2", 20);
        c.WaitScreen("Waiting for players : 1/4", 20);
        Online(b, "2", "RED");
        Online(d, "global", "BLUE");
        b.WaitFor("Message: Your color has changed to :  GREEN", 20);
        string screen = a.WaitScreen("Skull_GREEN/Username", 40);
        Assert.Equal("YOU", Client.TextAt(screen, "PlayCanvas/SkullWidgets/Skull_RED/Username"));
        screen = b.WaitScreen("Skull_RED/Username", 20);
        Assert.Equal("YOU", Client.TextAt(screen, "PlayCanvas/SkullWidgets/Skull_GREEN/Username"));

        d.WaitFor("Message: Your color has changed to :  RED", 20);
        // the two in the 4-seat room start together when the countdown ends, with no seat for anyone else
        c.WaitScreen("Waiting for players : 2/4", 20);
        screen = c.WaitScreen("Skull_RED/Username", 75);
        Assert.Contains("Skull_BLUE/Username  \"YOU\"", screen);
        Assert.DoesNotContain("Skull_GREEN/Username", screen);
        Assert.DoesNotContain("Skull_ORANGE/Username", screen);
        Assert.Contains("Skull_RED/Username  \"YOU\"", d.WaitScreen("Skull_BLUE/Username", 30));

        e.WaitFor("Message: Time Expired! Opponents not available.", 20);
        e.WaitScreen("Canvas/MainMenu/Play", 20);
    }

    // Friends room: one creates it and reads its code in the waiting room, a friend joins with the code,
    // and a wrong code is refused. The creator (the master client) leaves during its opening roll: the
    // friend wins.
    [Fact]
    public void FriendsRoomByCode()
    {
        Client a = SignIn("A"), b = SignIn("B"), c = SignIn("C");
        a.Do("click Canvas/MainMenu/Play", "click Canvas/GameMode/PLAY_WITH_FRIENDS_NORMAL", "click Canvas/FriendsRoom/Create");
        a.Do("click Canvas/PlayerSelection/Next", "click Canvas/ColorSelection/Join/Button");
        string code = Regex.Match(a.WaitScreen("Room code : ", 20), @"Room code : (\w+)").Groups[1].Value;
        foreach (var (client, text) in new[] { (b, code), (c, "nosuch" + code) })
            client.Do("click Canvas/MainMenu/Play", "click Canvas/GameMode/PLAY_WITH_FRIENDS_NORMAL",
                "type Canvas/FriendsRoom/Join/RoomCode " + text, "toggle Canvas/FriendsRoom/Colors/BLUE", "click Canvas/FriendsRoom/Join/Button");
        c.WaitFor("Message: Error joining friends room. Try Again!", 20);
        Assert.Contains("Skull_BLUE/Username  \"YOU\"", b.WaitScreen("Skull_RED/Username", 30));
        Assert.Contains("Skull_RED/Username  \"YOU\"", a.WaitScreen("Skull_BLUE/Username", 30));
        a.WaitScreen("RollDicePanel/RollDice  [button]", 30);
        a.Do("click PlayCanvas/Exit", "click PlayCanvas/MessageBox(Clone)/ok");
        a.WaitScreen("LoseScreen/Home", 20);
        b.WaitScreen("WinScreen/Home", 30);
    }

    // A game between people: both reach the board, the opening roll resolves the same on both, the
    // first turn is played and passes to the other player with the same board money on both.
    [Fact]
    public void GameTurnsShowTheSameOnBothClients()
    {
        var (a, b) = TwoPlayerGame();
        Client mover = OpeningRoll(a, b), other = mover == a ? b : a;
        int from = other.Count;
        PlayTurn(mover, other);
        string s1 = mover.Screen(), s2 = other.Screen();
        foreach (string color in new[] { "RED", "BLUE" })
            Assert.Equal(Client.TextAt(s1, "PlayCanvas/BucksBoard/Bucks_" + color + "/SkullBucks/Amount"), Client.TextAt(s2, "PlayCanvas/BucksBoard/Bucks_" + color + "/SkullBucks/Amount"));
        Assert.True(other.Has("Status: ", from));
    }

    // The per-turn acknowledgement: while one client is held the other waits for its ack, the wait
    // times out and the acks are asked again; once the held client runs on, the turn passes.
    [Fact]
    public void AckTimeOutResendsAndTheGameGoesOn()
    {
        var (a, b) = TwoPlayerGame();
        // the master client (a, the room's creator) keeps the clock, so b is the one held
        if (OpeningRoll(a, b) == b)
            PlayTurn(b, a);
        a.Do("click PlayCanvas/RollDiceView/RollDicePanel/RollDice", "click PlayCanvas/SelectDiceView/SelectDicePanel/Dice1");
        b.Signal("STOP");
        a.WaitScreen("Waiting for Opponent(s) : ", 40);
        a.WaitScreen("Waiting for Opponent(s) : 1 sec", 10);
        a.WaitScreen("Waiting for Opponent(s) : 4 sec", 10);
        b.Signal("CONT");
        PlayTurn(a, b);
    }

    // Three play; after some turns one drops out (its process dies) during another's turn: the others go
    // on without it. After a pause it starts again, signs in by itself and rejoins the stored room: the
    // others take it back, its board comes back from the sync data, and it follows and plays the turns
    // again. Then one leaves by the exit button and loses, and one drops: the last one wins, and the dropped
    // one, back after that, starts a new game.
    [Fact]
    public void DisconnectRejoinAndLeave()
    {
        // at half the usual speed, so that a loaded machine still answers each turn before its timer runs out
        Client a = SignIn("A", 2f), b = SignIn("B", 2f), c = SignIn("C", 2f);
        Online(a, "3", "RED");
        a.WaitScreen("Waiting for players : 1/3", 20);
        Online(b, "3", "GREEN");
        b.WaitScreen("Waiting for players : 2/3", 20);
        Online(c, "3", "BLUE");
        foreach (Client x in new[] { a, b, c })
            x.WaitScreen("Skull_BLUE/Username", 40);
        OpeningRoll(a, b, c);
        // some turns, then c drops while another may roll
        const string roll = "RollDicePanel/RollDice  [button]";
        int from = a.Count;
        for (DateTime end = DateTime.UtcNow.AddSeconds(120); ; Thread.Sleep(300))
        {
            Assert.True(DateTime.UtcNow < end, "no turns:\n" + a.Tail(30));
            bool mine = Answer(c).Contains(roll), others = (Answer(a) + Answer(b)).Contains(roll);
            if (others && !mine && a.Lines(from).Count(l => l.StartsWith("model.CurrentPlayerTurn")) >= 3)
                break;
        }
        string blue = Client.TextAt(a.Screen(), "PlayCanvas/SkullWidgets/Skull_BLUE/Username");
        c.Kill();
        a.WaitFor("PlayerExitGame", 20);
        Assert.DoesNotContain("Skull_BLUE/Username", a.WaitScreen("Skull_GREEN/Username", 10));
        // after a pause, b is held while a move shows (its dice already thrown, b's acknowledgement not yet
        // sent) and c comes back, so that c is in the room for the acknowledgement of a move it has not seen
        for (DateTime pause = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < pause || !b.Screen().Contains(roll); Thread.Sleep(300))
        {
            Answer(a);
            Answer(b);
        }
        int moving = a.Count;
        for (DateTime end = DateTime.UtcNow.AddSeconds(60); !a.Lines(moving).Contains("True"); Thread.Sleep(300)) // a's IsValidMove
        {
            Assert.True(DateTime.UtcNow < end, "no move:\n" + b.Tail(30));
            Answer(b);
            Answer(a);
        }
        b.Signal("STOP");
        c = Start("C", 2f);
        c.WaitFor("Message: Connecting to last room...", 30);
        b.Signal("CONT");
        // the others never wait long for it: within a few turns it is asked to roll again
        for (DateTime end = DateTime.UtcNow.AddSeconds(120); !Answer(c).Contains(roll); Thread.Sleep(300))
        {
            Assert.True(DateTime.UtcNow < end, "C did not play again:\n" + a.Tail(30) + "\n" + c.Tail(30));
            Answer(a);
            Answer(b);
        }
        // its board as the others see it (read again while a move is still showing on one of them)
        string Board(Client x)
        {
            string s = x.Screen();
            return x.Lines().Last(l => l.StartsWith("model.CurrentPlayerTurn")) + " " + Client.TextAt(s, "PlayCanvas/SkullWidgets/Skull_GREEN/Username") + " "
                + string.Join(" ", new[] { "RED", "GREEN", "BLUE" }.Select(color => Client.TextAt(s, "PlayCanvas/BucksBoard/Bucks_" + color + "/SkullBucks/Amount")))
                + " pause " + s.Contains("PlayCanvas/Pause/PauseButton"); // an online game has none
        }
        string ba = Board(a), bc = Board(c);
        for (DateTime until = DateTime.UtcNow.AddSeconds(15); ba != bc && DateTime.UtcNow < until; Thread.Sleep(500))
        {
            ba = Board(a);
            bc = Board(c);
        }
        Assert.Equal(ba, bc);
        Assert.Equal(blue, Client.TextAt(a.Screen(), "PlayCanvas/SkullWidgets/Skull_BLUE/Username"));
        Assert.False(c.Has("Exception"), c.Tail(40));
        a.Do("click PlayCanvas/Exit", "click PlayCanvas/MessageBox(Clone)/ok");
        Assert.Contains("Player left the game", a.WaitScreen("LoseScreen/Home", 20));
        // c drops again and comes back once b has won: it is not taken into the finished game, and its
        // next Play starts a new one
        c.Kill();
        b.WaitScreen("WinScreen/Home", 30);
        c = Start("C", 2f);
        c.WaitScreen("Canvas/MainMenu/Play", 30);
        Online(c, "2", "RED");
        c.WaitScreen("Waiting for players : 1/2", 30);
        Assert.False(c.Has("Connecting to last room"), c.Tail(40));
    }

    // Team vs team (a full-version mode) with four players: chat on the public channel reaches all, on
    // the team channel only the team-mate.
    [Fact]
    public void TeamGameChat()
    {
        Client[] cs = TeamGame();
        Client a = cs[0], b = cs[1], c3 = cs[2];

        a.Send("type PlayCanvas/Chat/ChatPanel/Message hello all", "click PlayCanvas/Chat/ChatPanel/Send");
        foreach (Client c in cs)
            c.WaitScreen(": hello all", 10);
        a.Send("click PlayCanvas/Chat/ChatPanel/Private", "type PlayCanvas/Chat/ChatPanel/Message team only", "click PlayCanvas/Chat/ChatPanel/Send");
        foreach (Client c in new[] { b, c3 })
            c.Send("click PlayCanvas/Chat/ChatPanel/Private");
        Assert.Contains(": team only", b.WaitScreen("Messages/ChatArea", 10));
        Thread.Sleep(1000);
        Assert.DoesNotContain("team only", c3.Screen());
        foreach (Client c in cs)
            Assert.False(c.Has("Exception"), c.Name + " threw");
    }

    // Team vs team: whoever lands alone on the team-mate's tile is asked (on its own client only) whether to
    // attack. Here the mover first borrows from the team-mate, who lends all but 100, so the attack fee
    // (300) is more than it has: its own client offers its real skullybucks, and paying takes the rest
    // (200) from its wallet on the server while the loan and the fee reach the mover on every client.
    // (The seeds bring the meeting about within a few turns of always taking the first die.)
    [Fact]
    public void TeamMateAttackChoiceAndTheWallet()
    {
        Client[] cs = TeamGame(108);
        const string attack = "PlayCanvas/AttackTeamPlayerView/ConfirmAttackPanel/Attack";
        Client mover = null;
        for (DateTime end = DateTime.UtcNow.AddSeconds(150); mover == null; Thread.Sleep(300))
        {
            Assert.True(DateTime.UtcNow < end, "no one met the team-mate:\n" + string.Join("\n", cs.Select(c => c.Tail(20))));
            mover = cs.FirstOrDefault(c => Answer(c).Contains(attack + "  [button]"));
        }
        string before = mover.Screen();
        int seat = Array.IndexOf(cs, mover);
        string me = teamColors[seat], mate = teamColors[seat ^ 1];
        Client lender = cs[seat ^ 1];
        foreach (Client c in cs.Where(c => c != mover))
            Assert.DoesNotContain("ConfirmAttackPanel", c.Screen());
        int lent = Bucks(before, mate) - 100;
        mover.Send("click PlayCanvas/BorrowMoney/Borrow");
        lender.Do("type PlayCanvas/LendMoneyView/LendMoneyPanel/Amount " + lent, "click PlayCanvas/LendMoneyView/LendMoneyPanel/Lend");
        mover.WaitScreen("LendResponsePanel/Ok", 20);
        mover.Send("click " + attack);
        lender.Do("click PlayCanvas/RealWalletView/ConfirmWalletPanel/Use");
        string bucks(string color, int amount) => "Bucks_" + color + "/SkullBucks/Amount  \"" + amount + "\"";
        foreach (Client c in cs)
        {
            c.WaitScreen(bucks(mate, 0), 20);
            Assert.Contains(bucks(me, Bucks(before, me) + lent + 300), c.Screen());
            Assert.False(c.Has("Exception"), c.Name + " threw");
        }
        lender.WaitScreen("RealWalletView/RealSkullybucks  \"4800\"", 10);
        for (DateTime end = DateTime.UtcNow.AddSeconds(10); !Regex.IsMatch(File.ReadAllText(Path.Combine(folder, "users.json")), "\"skullybucks\": *4800"); Thread.Sleep(300))
            Assert.True(DateTime.UtcNow < end, "the wallet was not saved on the server");
    }

    static int Bucks(string screen, string color) => int.Parse(Client.TextAt(screen, "PlayCanvas/BucksBoard/Bucks_" + color + "/SkullBucks/Amount"));

    // The colours of A, B, C and D in a team game: a team-mate's index differs in the last bit.
    static readonly string[] teamColors = { "RED", "ORANGE", "GREEN", "BLUE" };

    // Four players in a team room (RED and ORANGE against GREEN and BLUE) past the opening roll.
    Client[] TeamGame(int seed = 0)
    {
        Client[] cs = new[] { "A", "B", "C", "D" }.Select((name, i) => SignIn(name, 4f, seed == 0 ? 0 : seed + i)).ToArray();
        for (int i = 0; i < 4; i++)
        {
            Online(cs[i], null, teamColors[i], "TEAM_VS_TEAM");
            if (i < 3) // the last one in may see the board at once
                cs[i].WaitScreen("Waiting for players : " + (i + 1) + "/4", 20);
        }
        foreach (Client c in cs)
            c.WaitScreen("Skull_BLUE/Username", 40);
        OpeningRoll(cs);
        return cs;
    }

    (Client, Client) TwoPlayerGame()
    {
        Client a = SignIn("A"), b = SignIn("B");
        Online(a, "2", "RED");
        a.WaitScreen("Waiting for players : 1/2", 20);
        Online(b, "2", "BLUE");
        a.WaitScreen("Skull_BLUE/Username", 40);
        b.WaitScreen("Skull_RED/Username", 20);
        return (a, b);
    }

    static readonly string[] answers = { "/RollDice", "/Dice1", "/SilverDeck", "/BuyBaseView/BuyBasePanel/Cancel", "/UseCardPanel/Skip", "/Hold", "/PayToBank", "/Ok" };

    // Clicks what the client's board asks of its player, if anything (nothing once the opening roll is
    // decided, when `opening`); returns the screen.
    static string Answer(Client c, bool opening = false)
    {
        string screen = c.Screen();
        string line = screen.Split('\n').FirstOrDefault(l => l.Contains("  [button]") && answers.Any(x => l.Substring(0, l.IndexOf("  ")).EndsWith(x)));
        if (line != null && !(opening && c.Has("ShowParticle=Appear")))
            c.Send("click " + line.Substring(0, line.IndexOf("  ")));
        return screen;
    }

    // All roll for the first turn until it is decided (the start particle shows); all show the same
    // rolls and the same first player. Returns the first player.
    static Client OpeningRoll(params Client[] cs)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(90);
        while (!cs.Any(c => c.Has("ShowParticle=Appear")))
        {
            Assert.True(DateTime.UtcNow < end, "no first turn:\n" + string.Join("\n", cs.Select(c => c.Tail(20))));
            foreach (Client c in cs)
                Answer(c, true);
            Thread.Sleep(300);
        }
        foreach (Client c in cs)
            c.WaitFor("ShowParticle=Appear", 10);
        string[] screens = cs.Select(c => c.Screen()).ToArray();
        foreach (string path in new[] { "RED/DiceValue", "GREEN/DiceValue", "ORANGE/DiceValue", "BLUE/DiceValue" })
            Assert.Single(screens.Select(x => Client.TextAt(x, "PlayCanvas/SkullWidgets/Skull_" + path)).Distinct());
        string[] first = cs.Select(c => c.Lines().TakeWhile(l => l != "ShowParticle=Appear").Last(l => l.StartsWith("model.CurrentPlayerTurn==="))).ToArray();
        Assert.Single(first.Distinct());
        return cs.Single(c => Client.TextAt(screens[Array.IndexOf(cs, c)], "PlayCanvas/SkullWidgets/Skull_" + Color(first[0].Substring(first[0].Length - 1)) + "/Username").EndsWith("YOU"));
    }

    static string Color(string turnId)
    {
        return ((Config.PlayerColor)int.Parse(turnId)).ToString();
    }

    // The mover plays its turn (answering what the board asks) until the other may roll.
    static void PlayTurn(Client mover, Client other)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(60);
        while (!other.Screen().Contains("RollDicePanel/RollDice  [button]"))
        {
            Assert.True(DateTime.UtcNow < end, "turn did not pass:\n" + mover.Tail(30) + "\n" + other.Tail(30));
            Answer(mover);
            Thread.Sleep(300);
        }
    }
}
