/*
 * Runs each online player as a separate dotnet process of Host.dll, while the web API server and
 * the game server run inside the test process. Each child gets the server addresses, a prefs
 * folder, a device id, a speed and a seed through environment variables. OnlineTest owns the
 * servers, a temp folder and every Client it starts, and disposes the clients before the servers.
 * A Client talks to its process in lines: commands go to standard input, and output and error
 * lines are collected under a lock. WaitLine, Screen and WaitScreen read that collection to wait
 * for command echoes and for objects on the screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Online play between processes of the start: the Photon and web API stand-ins run in the test, each
// player is a child process of host/ with its own prefs folder and device id, driven by its commands.
public abstract class OnlineTest : IDisposable
{
    protected readonly string folder;
    protected readonly int apiPort;
    readonly Servers.PhotonServer photon;
    readonly Servers.ApiServer api;
    readonly List<Client> clients = new List<Client>();

    protected OnlineTest(string users = null)
    {
        folder = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // users.json is written only when users are given, but the API server is handed that path
        // either way.
        if (users != null)
            File.WriteAllText(Path.Combine(folder, "users.json"), users);
        apiPort = GameTest.FreePort();
        api = new Servers.ApiServer(apiPort, Path.Combine(folder, "users.json"));
        api.Start();
        // The server is built with port 0, and its Port is read back each time a client starts.
        photon = new Servers.PhotonServer(0);
        photon.Start();
    }

    // A full-version guest for each device (a paid user as the server keeps it), for the locked team modes.
    protected static string PaidGuests(params string[] devices)
    {
        // Ids run from 1, and nextId is one past the last: devices a and b give ids 1 and 2 and a
        // nextId of 3. Each device string serves as both the guest device id and the name.
        return "{\"nextId\":" + (devices.Length + 1) + ",\"users\":[" + string.Join(",", devices.Select((d, i) =>
            "{\"id\":" + (i + 1) + ",\"platform\":3,\"guestDeviceId\":\"" + d + "\",\"name\":\"" + d + "\",\"fullVersion\":true,\"skullybucks\":5000}")) + "]}";
    }

    protected Client Start(string name, float speed = 4f, int seed = 0)
    {
        // Without a given seed, clients get seeds 11, 12, 13 and so on, in start order.
        var c = new Client(name, Path.Combine(folder, name), apiPort, photon.Port, speed, seed == 0 ? clients.Count + 11 : seed);
        clients.Add(c);
        return c;
    }

    // A guest signs in (the first start shows the settings screen, then the login screen).
    protected Client SignIn(string name, float speed = 4f, int seed = 0)
    {
        Client c = Start(name, speed, seed);
        c.Do("click Canvas/Settings/Buttons/Continue", "click Canvas/Login/Panel/Guest");
        c.WaitScreen("Canvas/MainMenu/Play", 20);
        return c;
    }

    // Random match from the main menu: mode, number of players (or "global"), colour, play.
    protected static void Online(Client c, string players, string color, string mode = "ONLINE_MULTIPLAYER")
    {
        c.Do("click Canvas/MainMenu/Play", "click Canvas/GameMode/" + mode);
        // When players is null, the players screen is left out of the sequence.
        if (players != null)
            c.Do("toggle Canvas/PlayerSelection/Players/" + players, "click Canvas/PlayerSelection/Next");
        c.Do("toggle Canvas/ColorSelection/Colors/" + color, "click Canvas/ColorSelection/Join/Button");
    }

    public void Dispose()
    {
        foreach (Client c in clients)
            c.Dispose();
        photon.Dispose();
        api.Dispose();
        // Clients are disposed first so that no child process is still using the servers; a folder
        // that cannot be deleted is left in place.
        try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}

public sealed class Client : IDisposable
{
    public readonly string Name;
    readonly Process process;
    readonly List<string> lines = new List<string>();
    int marks;

    public Client(string name, string dir, int apiPort, int photonPort, float speed, int seed)
    {
        Name = name;
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        psi.Environment["GAME_PREFS_DIR"] = Path.Combine(dir, "prefs");
        psi.Environment["GAME_DEVICE_ID"] = name;
        psi.Environment["GAME_API_URL"] = "http://127.0.0.1:" + apiPort + "/";
        psi.Environment["GAME_PHOTON_ADDRESS"] = "127.0.0.1:" + photonPort;
        psi.Environment["GAME_SPEED"] = speed.ToString(System.Globalization.CultureInfo.InvariantCulture);
        psi.Environment["GAME_SEED"] = seed.ToString();
        // These are removed from the inherited environment so the child does not pick them up from
        // the test process's own settings.
        foreach (string unset in new[] { "GAME_FB_IDENTITY", "GAME_APPLE_IDENTITY", "GAME_HOST_MAP", "GAME_PLATFORM" })
            psi.Environment.Remove(unset);
        process = Process.Start(psi);
        // Both handlers may run on other threads; PulseAll wakes any WaitLine that is blocked on
        // the list.
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add(e.Data); Monitor.PulseAll(lines); } };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add("stderr: " + e.Data); Monitor.PulseAll(lines); } };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public int Count { get { lock (lines) return lines.Count; } }

    public void Send(params string[] commands)
    {
        foreach (string c in commands)
            process.StandardInput.WriteLine(c);
        process.StandardInput.Flush();
    }

    // Each command once the screen shows its object ("click <path>", "toggle <path>", "type <path> <text>").
    public void Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            // The path is everything after the command word; for a type command, the last word is
            // the text and is dropped.
            string path = c.Substring(c.IndexOf(' ') + 1);
            if (c.StartsWith("type "))
                path = path.Substring(0, path.LastIndexOf(' '));
            // Screen lines read "path  text", so the two spaces match the object's own line and
            // not a longer path that starts with it.
            WaitScreen(path + "  ", 20);
            Send(c);
        }
    }

    // The first output line from index `from` on that contains `text`; fails after `seconds`.
    public string WaitFor(string text, double seconds, int from = 0)
    {
        return WaitLine(l => l.Contains(text), seconds, from, text);
    }

    string WaitLine(Func<string, bool> match, double seconds, int from, string what)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        lock (lines)
        {
            int i = from;
            while (true)
            {
                // i keeps its place across waits, so each line is tested only once.
                for (; i < lines.Count; i++)
                    if (match(lines[i]))
                        return lines[i];
                TimeSpan left = end - DateTime.UtcNow;
                // Fails at the deadline, or earlier once the process has exited and every
                // collected line has been read.
                if (left <= TimeSpan.Zero || process.HasExited && i >= lines.Count)
                    throw new Xunit.Sdk.XunitException(Name + ": no \"" + what + "\" in " + seconds + " s; last output:\n" + Tail(40));
                // Waits at most 200 ms at a time, so the deadline and process exit are checked
                // even when no line arrives.
                Monitor.Wait(lines, left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
            }
        }
    }

    public string[] Lines(int from = 0)
    {
        lock (lines) return lines.Skip(from).ToArray();
    }

    public bool Has(string text, int from = 0)
    {
        lock (lines) return lines.Skip(from).Any(l => l.Contains(text));
    }

    // What the client shows now (the start's "screen").
    public string Screen()
    {
        // A fresh mark on each call makes the awaited echo unique, so an older screen dump is
        // never returned.
        string mark = "mark" + (++marks);
        int from = Count;
        Send("screen", mark);
        WaitLine(l => l == "> " + mark, 20, from, mark);
        lock (lines)
        {
            int start = lines.FindIndex(from, l => l == "> screen");
            int end = lines.FindIndex(start, l => l == "> " + mark);
            // The screen is the set of lines between the echoed "> screen" and "> mark", searched
            // from the line count taken before sending.
            return string.Join("\n", lines.Skip(start + 1).Take(end - start - 1));
        }
    }

    // Polls the screen until it shows `text`; returns that screen.
    public string WaitScreen(string text, double seconds)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        string screen;
        while (!(screen = Screen()).Contains(text))
        {
            if (DateTime.UtcNow > end)
                throw new Xunit.Sdk.XunitException(Name + ": screen shows no \"" + text + "\" in " + seconds + " s:\n" + screen + "\nlast output:\n" + Tail(30));
            Thread.Sleep(300);
        }
        return screen;
    }

    // The text a screen shows at a path ("path  \"text\"").
    public static string TextAt(string screen, string path)
    {
        string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith(path + "  "));
        return line == null ? null : line.Substring(path.Length + 2).Trim('"');
    }

    public string Tail(int n)
    {
        lock (lines) return string.Join("\n", lines.Skip(Math.Max(0, lines.Count - n)));
    }

    public void Signal(string sig)
    {
        // Runs the system kill command, so this works only where that command exists.
        Process.Start("kill", "-" + sig + " " + process.Id).WaitForExit();
    }

    public void Kill()
    {
        if (!process.HasExited)
            process.Kill();
        process.WaitForExit(5000);
    }

    public void Dispose()
    {
        // When ONLINE_TEST_LOGS is set, every collected line is saved to a file per client before
        // shutdown.
        string logs = Environment.GetEnvironmentVariable("ONLINE_TEST_LOGS");
        if (!string.IsNullOrEmpty(logs))
            lock (lines) File.WriteAllLines(Path.Combine(logs, Name + "-" + DateTime.Now.Ticks + ".log"), lines);
        try
        {
            if (!process.HasExited)
            {
                // CONT first resumes a process that Signal may have stopped, so it can read quit;
                // the process then gets 3 s to exit before it is killed.
                Signal("CONT");
                Send("quit");
                if (!process.WaitForExit(3000))
                    process.Kill();
            }
        }
        catch (InvalidOperationException) { }
        catch (IOException) { }
        process.Dispose();
    }
}
