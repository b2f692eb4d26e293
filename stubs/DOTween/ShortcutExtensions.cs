// Stand-in for DOTween's shortcuts (DG.Tweening): the DO* tweens the game starts on transforms, images, sprites and canvas groups.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static TweenerCore<T1, T2, O> Make<T1, T2, O>(object target, Func<T1> getter, Action<T1> setter, T2 endValue, float duration,
            Func<T1, T2> capture, Func<T2, T2, float, T1> lerp) where O : struct
        {
            var t = new TweenerCore<T1, T2, O>(getter, setter, endValue, duration, capture, lerp);
            t.target = target;
            TweenManager.Add(t);
            return t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        static TweenerCore<Vector3, Vector3, VectorOptions> MakeV3(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, v => v, Lerp);
        }

        // Tweens one axis (0 x, 1 y) and leaves the others as they are each frame.
        static TweenerCore<Vector3, Vector3, VectorOptions> MakeAxis(Transform target, Func<Vector3> getter, Action<Vector3> setter, int axis, float endValue, float duration)
        {
            Func<Vector3, Vector3, float, Vector3> lerp = (s, e, t) =>
            {
                Vector3 p = getter();
                if (axis == 0) p.x = s.x + (e.x - s.x) * t;
                else p.y = s.y + (e.y - s.y) * t;
                return p;
            };
            var end = axis == 0 ? new Vector3(endValue, 0f, 0f) : new Vector3(0f, endValue, 0f);
            return Make<Vector3, Vector3, VectorOptions>(target, getter, setter, end, duration, v => v, lerp);
        }

        /// <summary>
        /// snapping is ignored here and in every other shortcut below that takes it; DOTween rounds
        /// each value to whole numbers when snapping is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MakeV3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MakeAxis(target, () => target.position, v => target.position = v, 0, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MakeAxis(target, () => target.position, v => target.position = v, 1, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MakeV3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MakeAxis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return MakeV3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        static TweenerCore<Quaternion, Vector3, QuaternionOptions> MakeRotate(Transform target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var t = Make<Quaternion, Vector3, QuaternionOptions>(target, getter, setter, endValue, duration,
                q => q.eulerAngles, (s, e, k) => Quaternion.Euler(Lerp(s, e, k)));
            // Only RotateMode.Fast takes the shortest way, with each axis difference folded into
            // -180..180 (from 350 to 10 degrees the difference -340 becomes +20, so the end is
            // 370). Any other mode lerps the start euler angles straight to endValue, so
            // WorldAxisAdd and LocalAxisAdd do not add to the current rotation as they do in
            // DOTween.
            if (mode == RotateMode.Fast) t.fixEnd = (s, e) => new Vector3(s.x + Shortest(e.x - s.x), s.y + Shortest(e.y - s.y), s.z + Shortest(e.z - s.z));
            return t;
        }

        static float Shortest(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return MakeRotate(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return MakeRotate(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        /// <summary>Moves to endValue while hopping numJumps times jumpPower high; a sequence, as in DOTween.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            Func<Vector3, Vector3, float, Vector3> lerp = (s, e, t) =>
            {
                Vector3 p = Lerp(s, e, t);
                float f = t * jumps % 1f;
                if (t >= 1f) f = 0f;
                p.y += jumpPower * 4f * f * (1f - f);
                return p;
            };
            var move = Make<Vector3, Vector3, VectorOptions>(target, () => target.position, v => target.position = v, endValue, duration, v => v, lerp);
            move.ease = Ease.Linear;
            var s = DOTween.Sequence();
            s.DoAppend(move);
            s.target = target;
            return s;
        }

        /// <summary>Shakes around the start position and comes back to it at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int steps = Math.Max(1, (int)(vibrato * duration));
            Func<Vector3, Vector3, float, Vector3> lerp = (s, e, t) =>
            {
                if (t >= 1f) return s;
                int step = (int)(t * steps);
                // randomness is ignored, and each step seeds its own generator from its index, so
                // the same shake repeats exactly from run to run instead of DOTween's random one.
                double angle = new System.Random(step * 7919 + 13).NextDouble() * Math.PI * 2;
                float amp = strength * (fadeOut ? 1f - t : 1f);
                return new Vector3(s.x + (float)Math.Cos(angle) * amp, s.y + (float)Math.Sin(angle) * amp, s.z);
            };
            var t = Make<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, v => v, lerp);
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>Kills every tween started on this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            if ((object)target == null) return 0;
            var list = new System.Collections.Generic.List<Tween>();
            foreach (var t in TweenManager.All)
                if (ReferenceEquals(t.target, target) && t.parent == null) list.Add(t);
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        // Fades only the alpha; the colour channels stay as they are each frame.
        internal static TweenerCore<Color, Color, ColorOptions> FadeColor(object target, Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            Func<Color, Color, float, Color> lerp = (s, e, t) =>
            {
                Color c = getter();
                c.a = s.a + (e.a - s.a) * t;
                return c;
            };
            return Make<Color, Color, ColorOptions>(target, getter, setter, new Color(0f, 0f, 0f, endValue), duration, c => c, lerp);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.FadeColor(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Make<float, float, FloatOptions>(target, () => target.alpha, a => target.alpha = a, endValue, duration,
                a => a, (s, e, t) => s + (e - s) * t);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.FadeColor(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
