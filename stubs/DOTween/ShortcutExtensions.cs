// Stand-in for DOTween's shortcut extensions (DOMove..., DOScale, DOJump, DOPunchScale, DOFade...)
// on the Unity stand-in's components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float k) { return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k); }
        static float Lerp(float a, float b, float k) { return a + (b - a) * k; }

        static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// snapping is ignored in this stub, here and in the other shortcuts below that take it; in
        /// DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => t.position.x, x => { Vector3 p = t.position; p.x = x; t.position = p; }, endValue, duration, Lerp, t);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, endValue, duration, Lerp, t);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(() => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration, Lerp, t);
        }

        // Fast: each axis turns the short way; the end angles are set exactly.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is ignored, so every rotation takes the Fast path; in DOTween, FastBeyond360
            // can turn past 360 degrees and the axis-add modes add the given rotation to the
            // current one.
            Vector3 start = Vector3.zero;
            return DOTween.Make(duration, () => start = t.localEulerAngles, k => t.localEulerAngles = k >= 1f ? endValue
                : new Vector3(start.x + DeltaAngle(start.x, endValue.x) * k, start.y + DeltaAngle(start.y, endValue.y) * k, start.z + DeltaAngle(start.z, endValue.z) * k), t);
        }

        // Moves in a straight line to endValue while hopping numJumps times jumpPower high; ends at endValue.
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            numJumps = Math.Max(1, numJumps);
            Tweener jump = DOTween.Make(duration, () => start = t.position, k =>
            {
                Vector3 p = Lerp(start, endValue, k);
                float f = k * numJumps;
                p.y += jumpPower * (float)Math.Sin(Math.PI * (f - Math.Floor(f)));
                t.position = k >= 1f ? endValue : p;
            }, t);
            jump.ease = k => k;
            return DOTween.Sequence().Append(jump);
        }

        // Shakes the scale by punch, vibrato times, dying out; ends at the starting scale.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored here; in DOTween it sets how far the scale bounces back past
            // its starting value.
            Vector3 start = Vector3.zero;
            Tweener tw = DOTween.Make(duration, () => start = t.localScale, k =>
            {
                float s = k >= 1f ? 0f : (float)Math.Sin(Math.PI * vibrato * k) * (1f - k);
                t.localScale = new Vector3(start.x + punch.x * s, start.y + punch.y * s, start.z + punch.z * s);
            }, t);
            tw.ease = k => k;
            return tw;
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => t.anchoredPosition.x, x => { Vector2 p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration, Lerp, t);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.Make(() => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, endValue, duration, Lerp, g);
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return DOTween.Make(() => image.fillAmount, f => image.fillAmount = f, Math.Max(0f, Math.Min(1f, endValue)), duration, Lerp, image);
        }
    }
}
