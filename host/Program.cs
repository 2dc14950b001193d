/*
 * Runs the game without a screen. Main loads the first scene and steps the engine in a loop, while
 * a background thread reads lines from standard input into a queue. Between frames the loop takes
 * at most one queued line, and Run turns it into a command: print the visible UI, click, type into
 * a field or flip a toggle, each found by a slash-separated object path. A wait pushes waitUntil
 * forward to hold back later lines, and the end of input queues quit so the loop ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: does what the Unity player does (loads the first scene and runs frames in real time)
// and takes typed commands in place of touches. Commands run on the frame-loop thread between frames.
public static class Program
{
    /// <summary>
    /// The stdin thread fills this queue and the frame loop drains it, so it has to be a concurrent
    /// queue; lines run in the order they were read.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    static bool quit;
    /// <summary>
    /// Clock time in seconds before which no command is taken from the queue; it starts at 0, so
    /// commands run at once until a wait moves it.
    /// </summary>
    static double waitUntil;
    static readonly Stopwatch clock = Stopwatch.StartNew();

    public static int Main(string[] args)
    {
        float speed = 1f;
        // GAME_SPEED scales each frame's time step; an unparsable, zero or negative value leaves
        // it at 1, so "2" makes a 0.05 s frame advance the game 0.1 s.
        string s = Environment.GetEnvironmentVariable("GAME_SPEED");
        if (!string.IsNullOrEmpty(s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) && f > 0f)
            speed = f;

        // A background thread, so a ReadLine still blocked on input does not keep the process
        // alive once Main returns.
        new Thread(ReadInput) { IsBackground = true, Name = "stdin" }.Start();

        GameScenes.Register();
        SceneManager.LoadScene("Main");

        double last = clock.Elapsed.TotalSeconds;
        while (!quit)
        {
            double now = clock.Elapsed.TotalSeconds;
            // The step is capped at 0.1 s so a long stall does not make the game jump ahead: a 0.5
            // s gap advances only 0.1 s before speed is applied.
            float dt = (float)Math.Min(now - last, 0.1);
            last = now;
            Engine.Tick(dt * speed);
            // one command a frame, as a player's touches come at least a frame apart
            if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryDequeue(out string line))
                Run(line);
            // The 15 ms sleep per frame keeps the loop near real time without spinning a core.
            Thread.Sleep(15);
        }
        return 0;
    }

    static void ReadInput()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
            commands.Enqueue(line);
        // End of input (a closed pipe or file) ends the run the same way a typed quit does, after
        // the commands still queued.
        commands.Enqueue("quit");
    }

    static void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without an echo, so command scripts
        // can hold comments.
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        // The first word is the command and the trimmed text after the first space is its
        // argument: "click Canvas/Play" gives cmd "click" and rest "Canvas/Play".
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        Console.WriteLine("> " + line);
        try
        {
            switch (cmd)
            {
                case "screen": PrintScreen(); break;
                case "click": Click(rest); break;
                case "type": TypeText(rest); break;
                case "toggle": ToggleAt(rest); break;
                case "wait":
                    // This delays only later commands; frames keep running meanwhile. A bad number
                    // throws, and the catch below prints it.
                    waitUntil = clock.Elapsed.TotalSeconds + double.Parse(rest, CultureInfo.InvariantCulture);
                    break;
                case "quit": quit = true; break;
                default: Console.WriteLine("commands: screen | click <path> | type <path> <text> | toggle <path> | wait <seconds> | quit"); break;
            }
        }
        catch (Exception e)
        {
            // A failing command is printed, and the loop goes on with the next line.
            Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
        }
    }

    #region Hierarchy

    static IEnumerable<Transform> Roots()
    {
        // Scene roots are the loaded Transforms with no parent; FindObjectsOfType leaves out
        // inactive objects.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
    }

    static string PathOf(Transform t)
    {
        // Builds the path recursively, from the root name down to the object name joined by
        // slashes, in the same form Resolve accepts.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static Transform Resolve(string path)
    {
        // Leading and trailing slashes are ignored; names may contain spaces but not slashes.
        string[] parts = path.Trim('/').Split('/');
        foreach (Transform root in Roots())
        {
            // Several roots can share a name, so each one is tried until one holds the whole path.
            if (root.name != parts[0])
                continue;
            Transform t = root;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                Transform next = null;
                // The first active child with the name is taken, so a hidden object and a visible
                // one with the same name resolve to the visible one.
                for (int c = 0; c < t.childCount; c++)
                    if (t.GetChild(c).name == parts[i] && t.GetChild(c).gameObject.activeSelf) { next = t.GetChild(c); break; }
                t = next;
            }
            if (t != null)
                return t;
        }
        return null;
    }

    // "path text...": the longest prefix of the words that names an active object is the path.
    static Transform ResolvePrefix(string rest, out string remainder)
    {
        string[] words = rest.Split(' ');
        // Tries the longest word prefix first: for "Panel/Name Field hello" it tries all three
        // words, then "Panel/Name Field", and the words after the match become remainder "hello".
        for (int k = words.Length; k > 0; k--)
        {
            Transform t = Resolve(string.Join(" ", words, 0, k));
            if (t != null)
            {
                remainder = string.Join(" ", words, k, words.Length - k);
                return t;
            }
        }
        remainder = "";
        return null;
    }

    #endregion

    #region Commands

    static void PrintScreen()
    {
        var sb = new StringBuilder();
        foreach (Transform root in Roots())
            Describe(root, sb);
        Console.Write(sb.Length == 0 ? "(nothing shown)\n" : sb.ToString());
    }

    static void Describe(Transform t, StringBuilder sb)
    {
        // The whole subtree is skipped here, so only objects whose every ancestor is active get
        // printed.
        if (!t.gameObject.activeSelf)
            return;
        string what = null;
        Transform caption = null;
        Button b = t.GetComponent<Button>();
        Toggle tg = t.GetComponent<Toggle>();
        InputField input = t.GetComponent<InputField>();
        // A button or toggle is described first. Its caption child is folded into its line and
        // left out of the recursion below.
        if (b != null || tg != null)
        {
            caption = Caption(t);
            string label = caption != null ? " \"" + Flat(TextOf(caption)) + "\"" : "";
            // For example, a non-interactable button with child text "Play" prints [button, off]
            // "Play", and a toggle that is on with no caption prints [toggle on].
            what = b != null ? "[button" + (b.interactable ? "]" : ", off]") + label : "[toggle " + (tg.isOn ? "on]" : "off]") + label;
        }
        else if (input != null)
            what = "[input] \"" + input.text + "\"";
        else if (!string.IsNullOrEmpty(TextOf(t)))
            what = "\"" + Flat(TextOf(t)) + "\"";
        else if (t.GetComponent<Image>() is Image img && img.overrideSprite != null && img.overrideSprite.name != t.name) // the scene names its sprites after their images
            what = "[image " + img.overrideSprite.name + "]";
        if (what != null)
            sb.Append(PathOf(t)).Append("  ").Append(what).Append('\n');
        // Children are always walked, even when this object printed nothing.
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i) != caption)
                Describe(t.GetChild(i), sb);
    }

    static string TextOf(Transform t)
    {
        Text text = t.GetComponent<Text>();
        if (text != null)
            return text.text;
        TextMeshProUGUI tmp = t.GetComponent<TextMeshProUGUI>();
        return tmp != null ? tmp.text : null;
    }

    static string Flat(string text)
    {
        // Newlines are escaped so each object stays on one output line.
        return text.Replace("\n", "\\n");
    }

    // The text a button or toggle shows: its own, or its first active child's that has only text.
    static Transform Caption(Transform t)
    {
        // Returns null when the object carries text itself, so only a child can be returned as a
        // caption.
        if (!string.IsNullOrEmpty(TextOf(t)))
            return null;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            // Only an active, childless child with text qualifies, and the first in sibling order
            // wins.
            if (c.gameObject.activeSelf && c.childCount == 0 && !string.IsNullOrEmpty(TextOf(c)))
                return c;
        }
        return null;
    }

    static void Click(string path)
    {
        Transform t = Resolve(path);
        // Resolve checks only activeSelf along the path; activeInHierarchy also rules out an
        // inactive ancestor.
        if (t == null || !t.gameObject.activeInHierarchy)
        {
            Console.WriteLine("! no active object " + path);
            return;
        }
        Button b = t.GetComponent<Button>();
        if (b != null)
        {
            if (!b.interactable || !b.enabled)
                Console.WriteLine("! button is not interactable");
            else
            {
                // onClick runs its listeners directly, without going through the EventSystem.
                b.onClick.Invoke();
                // as with a touch, the object's other click handlers run too (e.g. ChannelSelector)
                foreach (MonoBehaviour other in t.GetComponents<MonoBehaviour>())
                    if (other != b && other is IPointerClickHandler h)
                        h.OnPointerClick(new PointerEventData(EventSystem.current));
            }
            return;
        }
        if (t.GetComponent<Toggle>() != null)
        {
            // A toggle is clicked the same way the toggle command flips it.
            ToggleAt(path);
            return;
        }
        // Any other object takes the click through its first IPointerClickHandler component.
        IPointerClickHandler handler = t.GetComponent<IPointerClickHandler>();
        if (handler != null)
        {
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
            return;
        }
        Console.WriteLine("! nothing to click at " + path);
    }

    static void TypeText(string rest)
    {
        // The path is the longest prefix that names an object; the words after it, possibly none,
        // are the text.
        Transform t = ResolvePrefix(rest, out string text);
        InputField input = t != null ? t.GetComponent<InputField>() : null;
        if (input == null || !t.gameObject.activeInHierarchy)
        {
            Console.WriteLine("! no active input field in " + rest);
            return;
        }
        // This replaces the whole field text rather than appending to it.
        input.text = text;
        input.onEndEdit.Invoke(input.text); // a person's typing ends with the field's end-edit
    }

    static void ToggleAt(string path)
    {
        Transform t = Resolve(path);
        Toggle tg = t != null ? t.GetComponent<Toggle>() : null;
        if (tg == null || !t.gameObject.activeInHierarchy)
        {
            Console.WriteLine("! no active toggle " + path);
            return;
        }
        // A toggle in a group is only ever switched on, as a tap on a group member does; a toggle
        // outside a group flips.
        if (!tg.interactable)
            Console.WriteLine("! toggle is not interactable");
        else
            tg.isOn = tg.group != null || !tg.isOn;
    }

    #endregion
}
