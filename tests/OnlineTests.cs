using System.Threading;
using Xunit;

public class OnlineTests : OnlineTest
{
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
        Assert.Contains("Starting game with 2 players...", c.WaitScreen("Starting game with", 45));
        Assert.Contains("Skull_BLUE/Username  \"YOU\"", c.WaitScreen("Skull_RED/Username", 30));
        Assert.Contains("Skull_RED/Username  \"YOU\"", d.WaitScreen("Skull_BLUE/Username", 30));

        e.WaitFor("Message: Time Expired! Opponents not available.", 20);
        e.WaitScreen("Canvas/MainMenu/Play", 20);
    }
}
