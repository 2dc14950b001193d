// Stand-in for DOTween (DG.Tweening): tweens and sequences driven by the frame loop (Engine.OnFrame)
// in scaled time. A tween starts playing when made, sets its end value exactly when it ends, then
// calls OnComplete and is killed; a killed tween never calls OnComplete (unless Kill(true)).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool isPlaying = true;
        internal bool active = true;
        internal bool started;
        internal Sequence owner;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;

        // Moves the tween to a position in its timeline (0..duration).
        internal abstract void Goto(float pos);

        // Moves to pos; when the end is reached, sets the end value, calls OnComplete and (if not
        // nested) kills the tween. Returns true once complete.
        internal bool Advance(float pos)
        {
            if (!active) return true;
            if (target is object && target == null) { active = false; DOTween.Remove(this); return true; }
            elapsed = Math.Min(pos, duration);
            Goto(elapsed);
            if (!active || elapsed < duration) return !active;
            active = false;
            DOTween.Remove(this);
            DOTween.Call(onComplete);
            return true;
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> setAt;
        internal Func<float, float> ease = DOTween.OutQuad;

        internal override void Goto(float pos)
        {
            if (!started) { started = true; startup?.Invoke(); }
            float k = duration > 0 ? pos / duration : 1f;
            setAt(k >= 1f ? 1f : ease(k));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        private int nextCallback;

        internal Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                DOTween.Remove(t);
                t.owner = this;
                duration = Math.Max(duration, at + t.duration);
            }
            else duration = Math.Max(duration, at);
            items.Add((at, t, cb));
            return this;
        }

        internal override void Goto(float pos)
        {
            started = true;
            for (int i = 0; i < items.Count && active; i++)
            {
                var it = items[i];
                if (it.at > pos) break;
                if (it.tween != null) { if (it.tween.active) it.tween.Advance(pos - it.at); }
                else if (i >= nextCallback) { nextCallback = i + 1; DOTween.Call(it.callback); }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly Action tick = Update;

        static DOTween() { Engine.OnReset += () => Clear(); }

        internal static float OutQuad(float k) { return -k * (k - 2f); }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            Engine.OnFrame -= tick;
            Engine.OnFrame += tick;
            return t;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback: " + e); }
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.isPlaying && t.owner == null)
                    t.Advance(t.elapsed + dt);
        }

        internal static Tweener Make(float duration, Action startup, Action<float> setAt, UnityEngine.Object target = null)
        {
            return Add(new Tweener { duration = duration, startup = startup, setAt = setAt, target = target });
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, UnityEngine.Object target = null)
        {
            T start = default(T);
            return Make(duration, () => start = getter(), k => setter(lerp(start, end, k)), target);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => (int)Math.Round(a + (b - a) * (double)k));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Make(() => startValue, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        // Kills every tween without calling back.
        public static int Clear(bool destroy = false)
        {
            // destroy is ignored here, while DOTween with true also destroys its own manager
            // object and resets its settings.
            int n = tweens.Count;
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
            return n;
        }

        // Tweens are not pooled here, so there is no cache to empty.
        public static void ClearCachedTweens() { }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.owner != null) return;
            if (complete) { t.isPlaying = true; t.Advance(t.duration); }
            t.active = false;
            DOTween.Remove(t);
        }

        public static T Play<T>(this T t) where T : Tween { if (t != null && t.owner == null) t.isPlaying = true; return t; }
        public static void PlayForward(this Tween t) { t.Play(); }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.owner == null) t.isPlaying = false; return t; }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        /// <summary>
        /// DOTween refuses to add to a Sequence once it has started playing, but this stub also
        /// extends a running sequence: its duration grows, and the added item runs when the
        /// timeline reaches it.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t) { return t == null ? s : s.Add(s.duration, t, null); }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.Add(s.duration, null, callback); }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += Math.Max(0f, interval); return s; }
    }
}
