// Stand-in for Unity's player loop: the frame loop (Engine), Time, coroutines and yield instructions, Debug.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        internal enum Phase { Idle, Fixed, Update, EndOfFrame }
        internal static Phase phase;
        // While a scene is being built, Awake/OnEnable wait until the whole scene exists.
        internal static int activationSuspended;

        // Per-frame work of other stand-ins (tweens, network dispatch, media timers). Runs after coroutines, before LateUpdate.
        public static event Action OnFrame;
        // Raised by Reset so stand-ins can clear their own state; kept across resets.
        public static event Action OnReset;

        class InvokeEntry { public MonoBehaviour target; public string method; public float due; }

        // Queues work for the main thread (e.g. the end of a web request); runs at the start of the next frame.
        public static void Post(Action action) => mainThread.Enqueue(action);

        // Web requests sent whose reply is not yet queued for the main thread.
        public static int RequestsInFlight => System.Threading.Volatile.Read(ref WebTransport.inFlight);

        public static void Tick(float deltaSeconds)
        {
            while (mainThread.TryDequeue(out var a)) Run(a);
            Time.Advance(deltaSeconds);
            SceneManagement.SceneManager.RunPending();

            var snapshot = components.ToArray();
            foreach (var c in snapshot)
                if (c is Behaviour b && b.live && !b.started && !b.destroyed) { b.started = true; Messages.Send(b, "Start"); }
            phase = Phase.Fixed;
            // FixedUpdate and any coroutine waiting on WaitForFixedUpdate run at most once per
            // Tick, and only when Time.deltaTime is above 0. Unity instead runs FixedUpdate zero
            // or more times per frame in steps of Time.fixedDeltaTime. In this stub
            // Time.fixedDeltaTime does not set that step, and Time.deltaTime read inside
            // FixedUpdate stays the frame's delta, where Unity returns fixedDeltaTime. A timeScale
            // of 0 still skips FixedUpdate, as in Unity.
            if (Time.deltaTime > 0f) { CallAll(snapshot, "FixedUpdate"); RunCoroutines(); }
            phase = Phase.Update;
            CallAll(snapshot, "Update");
            RunInvokes();
            RunCoroutines();
            Run(OnFrame);
            CallAll(snapshot, "LateUpdate");
            phase = Phase.EndOfFrame;
            RunCoroutines();
            phase = Phase.Idle;
            RunDestroys();
        }

        static void Run(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
                try { d(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        static void CallAll(Component[] snapshot, string message)
        {
            foreach (var c in snapshot)
                if (c is Behaviour b && b.live && b.started && !b.destroyed && Messages.Has(b, message)) Messages.Send(b, message);
        }

        // Calls OnApplicationQuit on live behaviours (the start calls it when it quits).
        public static void Quit()
        {
            foreach (var c in components.ToArray()) if (c is Behaviour b && b.awoken && !b.destroyed) Messages.Send(b, "OnApplicationQuit");
        }

        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray()) if (!go.destroyed && go.transform.parent == null) go.DestroyNow();
            gameObjects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            while (mainThread.TryDequeue(out _)) { }
            activationSuspended = 0;
            OnFrame = null;
            SceneManagement.SceneManager.ResetAll();
            Time.ResetAll();
            Run(OnReset);
        }

        #region Destroy
        internal static void ScheduleDestroy(Object obj, float time) => destroys.Add((obj, time));

        static void RunDestroys()
        {
            var due = destroys.Where(d => d.time <= Time.time || d.obj.destroyPending).ToList();
            destroys.RemoveAll(d => due.Contains(d));
            foreach (var d in due) if (!d.obj.destroyed) d.obj.DestroyNow();
        }
        #endregion

        #region Invoke
        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            if (Messages.Find(target.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + delay });
        }
        internal static void CancelInvokes(Component target) => invokes.RemoveAll(i => i.target == (object)target);

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!i.target.destroyed) Messages.Send(i.target, i.method);
            }
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null) Finish(c); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) { foreach (var c in coroutines.ToArray()) if (c.owner == (object)owner && c.routine == routine) Finish(c); }
        internal static void StopCoroutine(MonoBehaviour owner, string method) { foreach (var c in coroutines.ToArray()) if (c.owner == (object)owner && c.methodName == method) Finish(c); }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var c in coroutines.ToArray()) if (c.owner == (object)owner) Finish(c); }
        internal static void StopCoroutinesOf(GameObject go) { foreach (var c in coroutines.ToArray()) if (c.owner.gameObject == go) Finish(c); }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c)) Step(c);
        }

        static bool Ready(Coroutine c)
        {
            bool laterFrame = c.yieldFrame < Time.frameCount;
            switch (c.waitFor)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame && (laterFrame || c.yieldPhase != Phase.EndOfFrame);
                case WaitForFixedUpdate _: return phase == Phase.Fixed && laterFrame;
                case WaitForSeconds s: return phase == Phase.Update && laterFrame && Time.time >= c.yieldTime + s.seconds;
                case Coroutine n: return phase == Phase.Update && n.done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                case IEnumerator e: return phase == Phase.Update && !(e is CustomYieldInstruction cy && cy.keepWaiting) && laterFrame;
                default: return phase == Phase.Update && laterFrame;
            }
        }

        // Runs the routine until its next yield; a yielded IEnumerator runs as a nested coroutine that this one waits for.
        static void Step(Coroutine c)
        {
            bool moved;
            try { moved = c.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); moved = false; }
            if (c.done) return;
            if (!moved || c.owner.destroyed)
            {
                Finish(c);
                foreach (var p in coroutines.ToArray()) if (p.waitFor == c && !p.done) Step(p);
                return;
            }
            object y = c.routine.Current;
            if (y is IEnumerator e && !(y is CustomYieldInstruction))
                y = StartCoroutine(c.owner, e);
            c.waitFor = y;
            c.yieldFrame = Time.frameCount;
            c.yieldTime = Time.time;
            c.yieldPhase = phase;
        }
        #endregion
    }

    public static class Time
    {
        static float smooth = -1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        // Time the frame loop has run (the sum of its unscaled steps).
        public static float realtimeSinceStartup => unscaledTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            smooth = smooth < 0f ? deltaTime : smooth + (deltaTime - smooth) * 0.2f;
            smoothDeltaTime = smooth;
        }

        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = smoothDeltaTime = 0f;
            smooth = -1f; timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitFor;
        internal int yieldFrame;
        internal float yieldTime;
        internal Engine.Phase yieldPhase;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal void Complete() { isDone = true; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        // Every line the game logs, for the start and tests; the line is also printed on the console.
        public static event Action<LogType, string> OnLog;

        static void Write(LogType type, object message)
        {
            string text = message is Exception ex ? ex.ToString() : message?.ToString() ?? "Null";
            string line = type switch { LogType.Log => text, LogType.Warning => "Warning: " + text, LogType.Exception => "Exception: " + text, _ => "Error: " + text };
            Console.WriteLine(line);
            OnLog?.Invoke(type, text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }
}
