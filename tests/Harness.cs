using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game per test: the web API stand-in on a free port with its own users file, a fresh prefs folder,
// the scene "Main" loaded and frames run with a fixed step; the game is driven by paths as the start does.
public abstract class GameTest : IDisposable
{
    protected const float Step = 0.05f;
    static readonly HttpClient http = new HttpClient();
    static readonly List<string> exceptions = new List<string>();
    static readonly string[] settings = { "GAME_API_URL", "GAME_PREFS_DIR", "GAME_DEVICE_ID", "GAME_SEED", "GAME_PLATFORM",
        "GAME_FB_IDENTITY", "GAME_APPLE_IDENTITY", "GAME_HOST_MAP", "GAME_NETWORK" };

    static GameTest()
    {
        UnityEngine.Debug.OnLog += (type, text) => { if (type == LogType.Exception) lock (exceptions) exceptions.Add(text); };
    }

    protected readonly string folder, url;
    readonly Servers.ApiServer api;

    protected GameTest()
    {
        folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        int port = FreePort();
        url = "http://127.0.0.1:" + port + "/";
        api = new Servers.ApiServer(port, Path.Combine(folder, "users.json"));
        api.Start();
        foreach (string name in settings)
            Environment.SetEnvironmentVariable(name, null);
        Environment.SetEnvironmentVariable("GAME_API_URL", url);
        Environment.SetEnvironmentVariable("GAME_PREFS_DIR", Path.Combine(folder, "prefs"));
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "device-A");
        Environment.SetEnvironmentVariable("GAME_SEED", "7");
        StandInStore.AnswerPaid = false;
        FB.LogOut();
        lock (exceptions) exceptions.Clear();
    }

    /// <summary>A port on 127.0.0.1 that nothing listens on now, for a server stand-in.</summary>
    internal static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose()
    {
        Engine.Reset();
        api.Dispose();
        StandInStore.AnswerPaid = false;
        foreach (string name in settings)
            Environment.SetEnvironmentVariable(name, null);
        try { Directory.Delete(folder, true); } catch (IOException) { }
        lock (exceptions)
            Assert.True(exceptions.Count == 0, "the game threw:\n" + string.Join("\n", exceptions));
    }

    protected void StopServer() => api.Dispose();

    protected static void Set(string name, string value) => Environment.SetEnvironmentVariable(name, value);

    #region Frames

    /// <summary>Starts the game (again): what a fresh process would have (the random seed too), with the prefs folder kept.</summary>
    protected void Start()
    {
        Engine.Reset();
        Config.Statics.IsFullVersion = false;
        SessionManager.isSessionOn = false;
        ScreenController.currentScreen = null;
        if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed))
            UnityEngine.Random.InitState(seed);
        GameScenes.Register();
        SceneManager.LoadScene("Main");
        Frames(3);
    }

    protected void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Tick(Step);
    }

    /// <summary>One frame of simulated time, after any web reply in flight has come (a real frame never outruns the server).</summary>
    protected static void Tick()
    {
        var real = Stopwatch.StartNew();
        while (Engine.RequestsInFlight > 0 && real.Elapsed.TotalSeconds < 30)
            Thread.Sleep(1);
        Engine.Tick(Step);
    }

    /// <summary>Runs frames until the condition holds; real time passes too, for the HTTP replies.</summary>
    protected void RunUntil(Func<bool> condition, string what, float timeout = 20f)
    {
        var real = System.Diagnostics.Stopwatch.StartNew();
        for (float t = 0f; !condition(); t += Step)
        {
            if (t > timeout && real.Elapsed.TotalSeconds > timeout / 2)
                Assert.Fail("timed out waiting for " + what + " (screen " + Screen + ", message " + Message + ")");
            Engine.Tick(Step);
            Thread.Sleep(8);
        }
    }

    protected void Run(float seconds)
    {
        float end = Time.time + seconds;
        RunUntil(() => Time.time >= end, seconds + " s", seconds + 1f);
    }

    #endregion

    #region What is shown, and input

    protected static string Screen => ScreenController.currentScreen != null ? ScreenController.currentScreen.name : null;

    protected static Transform Find(string path)
    {
        string[] parts = path.Split('/');
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name == parts[0]))
        {
            Transform found = t;
            for (int i = 1; i < parts.Length && found != null; i++)
            {
                Transform parent = found;
                found = Enumerable.Range(0, parent.childCount).Select(parent.GetChild).FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeSelf);
            }
            if (found != null && found.gameObject.activeInHierarchy)
                return found;
        }
        return null;
    }

    protected static bool Shown(string path) => Find(path) != null;

    static Transform Active(string path)
    {
        Transform t = Find(path);
        Assert.True(t != null, "nothing shown at " + path + " (screen " + Screen + ")");
        return t;
    }

    /// <summary>Clicks a shown button or toggle, as a touch would (only if it is interactable).</summary>
    protected void Click(string path)
    {
        Transform t = Active(path);
        Selectable s = t.GetComponent<Selectable>();
        Assert.True(s != null && s.interactable && s.enabled, path + " can't be clicked");
        t.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(EventSystem.current));
        Frames(1);
    }

    protected void Type(string path, string text)
    {
        InputField input = Active(path).GetComponent<InputField>();
        input.text = text;
        input.onEndEdit.Invoke(input.text);
    }

    protected static string Text(string path)
    {
        Transform t = Active(path);
        Text text = t.GetComponent<Text>();
        return text != null ? text.text : t.GetComponent<TextMeshProUGUI>().text;
    }

    protected static bool IsOn(string path) => Active(path).GetComponent<Toggle>().isOn;

    static MessageBox Box => UnityEngine.Object.FindObjectsOfType<MessageBox>().FirstOrDefault(m => m.gameObject.activeInHierarchy);

    /// <summary>The text of the message box shown, or null.</summary>
    protected static string Message => Box != null ? Box.message.text : null;

    protected void Ok()
    {
        Box.ok.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(EventSystem.current));
        Frames(1);
    }

    protected static T Component<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    #endregion

    #region Accounts

    /// <summary>A call to the web API, as another device or the server's own records would make it.</summary>
    protected JsonElement Api(string endpoint, params object[] fields)
    {
        var form = new List<KeyValuePair<string, string>>();
        for (int i = 0; i < fields.Length; i += 2)
            form.Add(new KeyValuePair<string, string>(fields[i].ToString(), fields[i + 1].ToString()));
        HttpResponseMessage reply = http.PostAsync(url + endpoint, new FormUrlEncodedContent(form)).Result;
        return JsonDocument.Parse(reply.Content.ReadAsStringAsync().Result).RootElement;
    }

    protected static JsonElement User(JsonElement reply) => reply.GetProperty("data")[0];

    /// <summary>The server's record of a user (GetPlayerDetails).</summary>
    protected JsonElement Details(int userId) => User(Api("GetPlayerDetails", "user_id", userId));

    /// <summary>A registered account with the given wallet; returns its id.</summary>
    protected int NewAccount(string username, int skullybucks = 0, int gold = 0)
    {
        int id = User(Api("user_register", "username", username, "password", "secret1", "name", username + " Name")).GetProperty("user_id").GetInt32();
        Api("saveUserData", "user_id", id, "skullybucks", skullybucks, "golddollars", gold);
        return id;
    }

    /// <summary>From the first start (or the login screen) through the login form to the main menu.</summary>
    protected void LogIn(string username, string password = "secret1")
    {
        if (Screen == null)
            Start();
        if (Screen == "Settings")
            Click("Canvas/Settings/Buttons/Continue");
        Type("Canvas/Login/Panel/username", username);
        Type("Canvas/Login/Panel/password", password);
        Click("Canvas/Login/Panel/Login");
        RunUntil(() => Screen == "MainMenu" && !Shown("Canvas/Loading"), "the main menu");
    }

    /// <summary>A new account with this wallet, logged in; returns its id.</summary>
    protected int LoggedIn(int skullybucks = 0, int gold = 0)
    {
        int id = NewAccount("player", skullybucks, gold);
        LogIn("player");
        return id;
    }

    /// <summary>From the main menu, buys the full version in the store with the store stand-in made to answer
    /// paid for this purchase only (the platform must be a store one, e.g. GAME_PLATFORM=Android).</summary>
    protected void BuyFullVersion()
    {
        StandInStore.AnswerPaid = true;
        try
        {
            Click("Canvas/MainMenu/Store");
            Click("Canvas/Buy/FullVersion");
            RunUntil(() => Message != null, "the purchase");
            Assert.Equal("Full Version purchased successfully!", Message);
            Ok();
            // the menu's refresh brings the server's record of the purchase
            RunUntil(() => Config.Statics.IsFullVersion, "the full version");
        }
        finally { StandInStore.AnswerPaid = false; }
    }

    #endregion
}
