// Stand-in for DOTween's core (DG.Tweening): tweens and sequences run by a small engine ticked by the host loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds fewer values than DOTween's Ease (no Sine, Circ or Bounce curves and no InOut forms),
    /// so the numbers differ too: InQuad is 2 here but comes after the Sine eases in DOTween.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, OutCubic, InQuart, OutQuart, InQuint, OutQuint, OutExpo, InBack, OutBack, OutElastic }

    /// <summary>
    /// DOTween also has LoopType.Incremental. This stub offers only Restart and Yoyo.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// DOTween also has WorldAxisAdd and LocalAxisAdd. Only the two fast modes exist here.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Kills every tween and sequence (a host's reset between runs); returns how many.</summary>
        public static int KillAll(bool complete = false)
        {
            var list = new List<Tween>(TweenManager.All);
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
    }

    /// <summary>A tween or sequence: delay, loops, ease, play state and the completion callback.</summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal object target;
        internal Sequence parent;
        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal float elapsed;
        internal int loops = 1;
        internal int curLoop;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool active = true;
        internal bool unscaled;
        internal bool started;
        // Bumped by Restart and Kill so an update that ran a callback stops if the callback changed the tween.
        internal int version;

        internal float TotalDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal abstract void Startup();
        // Places the tween at a position inside one loop, going forward from the last position.
        internal abstract void ApplyLoop(float pos, int loopIndex);
        // Puts the tween back at its start (values and, for sequences, callbacks).
        internal abstract void RewindVisual();

        internal bool TargetGone()
        {
            if (target == null) return false;
            var uo = target as UnityEngine.Object;
            return uo is not null && uo == null;
        }

        // Called by the manager once per frame for a playing top-level tween.
        internal void Advance(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoElapsed(elapsed + dt);
        }

        // Moves the tween to an elapsed time (delay excluded), running loops and completion on the way.
        internal void GotoElapsed(float e)
        {
            int v = version;
            if (!started)
            {
                started = true;
                Startup();
                if (v != version || !active) return;
            }
            if (isComplete) return;
            elapsed = e;
            if (duration <= 0f)
            {
                ApplyLoop(0f, 0);
                if (v != version || !active) return;
                if (loops >= 0) Finish(v);
                return;
            }
            while (true)
            {
                if (loops >= 0 && elapsed >= duration * loops)
                {
                    ApplyLoop(duration, curLoop);
                    if (v != version || !active) return;
                    Finish(v);
                    return;
                }
                int idx = (int)(elapsed / duration);
                if (idx <= curLoop)
                {
                    ApplyLoop(elapsed - curLoop * duration, curLoop);
                    return;
                }
                // The current loop ends: finish it, then start the next one.
                ApplyLoop(duration, curLoop);
                if (v != version || !active) return;
                ++curLoop;
                StartNextLoop();
            }
        }

        internal virtual void StartNextLoop() { }

        void Finish(int v)
        {
            isComplete = true;
            isPlaying = false;
            TweenManager.Invoke(onComplete);
            if (v != version || !active) return;
            if (autoKill && parent == null) DoKill();
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!active || parent != null) return;
            ++version;
            if (changeDelayTo >= 0f) delay = changeDelayTo;
            elapsedDelay = includeDelay ? 0f : delay;
            Rewind();
            isPlaying = true;
        }

        internal void Rewind()
        {
            elapsed = 0f;
            curLoop = 0;
            isComplete = false;
            if (started) RewindVisual();
        }

        internal void DoKill()
        {
            if (!active) return;
            ++version;
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float s = 1.70158f;
            float u;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCubic: u = t - 1f; return u * u * u + 1f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: u = t - 1f; return 1f - u * u * u * u;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: u = t - 1f; return u * u * u * u * u + 1f;
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f;
                case Ease.OutElastic:
                    {
                        const float p = 0.3f;
                        return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4f) * (2 * Math.PI) / p)) + 1f;
                    }
                default: return -t * (t - 2f);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A timeline of tweens, intervals and callbacks. Restart runs its callbacks again.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        float lastAppendTime;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(float time, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                if (t.parent != null || !t.active) return;
                t.parent = this;
                t.isPlaying = false;
                TweenManager.Remove(t);
            }
            var item = new Item { time = time, tween = t, callback = cb };
            // Kept sorted by start time; items at the same time stay in insertion order.
            int i = items.Count;
            while (i > 0 && items[i - 1].time > time) --i;
            items.Insert(i, item);
            float end = time + (t != null ? Math.Max(0f, t.delay) + NestedLength(t) : 0f);
            if (end > duration) duration = end;
        }

        static float NestedLength(Tween t)
        {
            return t.loops < 0 ? t.duration : t.duration * t.loops;
        }

        internal void DoAppend(Tween t)
        {
            lastAppendTime = duration;
            Add(duration, t, null);
        }

        internal void DoJoin(Tween t)
        {
            Add(lastAppendTime, t, null);
        }

        internal void DoAppendInterval(float interval)
        {
            lastAppendTime = duration;
            duration += interval;
        }

        internal override void Startup() { }

        /// <summary>
        /// Ignores loopType and loopIndex, so a Yoyo sequence plays forward on every loop here,
        /// whereas DOTween plays its odd loops backwards.
        /// </summary>
        internal override void ApplyLoop(float pos, int loopIndex)
        {
            int v = version;
            float p = duration > 0f && ease != Ease.Linear ? Evaluate(ease, pos / duration) * duration : pos;
            for (int i = 0; i < items.Count; ++i)
            {
                var it = items[i];
                if (it.done || p < it.time) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    TweenManager.Invoke(it.callback);
                }
                else if (it.tween != null)
                {
                    float local = p - it.time - Math.Max(0f, it.tween.delay);
                    if (local < 0f) continue;
                    float len = NestedLength(it.tween);
                    if (local >= len) { local = len; it.done = true; }
                    if (it.tween.TargetGone()) { it.done = true; continue; }
                    TweenManager.Safe(it.tween, local);
                }
                if (v != version || !active) return;
            }
        }

        internal override void StartNextLoop()
        {
            RewindVisual();
        }

        internal override void RewindVisual()
        {
            for (int i = items.Count - 1; i >= 0; --i)
            {
                var it = items[i];
                it.done = false;
                if (it.tween != null && it.tween.started && !it.tween.TargetGone())
                {
                    it.tween.Rewind();
                }
            }
        }
    }

    /// <summary>Runs every playing top-level tween once per frame, on scaled or unscaled time.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<Tween> work = new List<Tween>();
        static bool registered;

        internal static void Add(Tween t)
        {
            if (!registered)
            {
                registered = true;
                UnityStandIn.EngineLoop.AddTicker(Tick);
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static IEnumerable<Tween> All { get { return tweens; } }

        static void Tick(float dt, float unscaledDt)
        {
            work.Clear();
            work.AddRange(tweens);
            for (int i = 0; i < work.Count; ++i)
            {
                var t = work[i];
                if (!t.active || !t.isPlaying || t.parent != null) continue;
                if (t.TargetGone()) { t.DoKill(); continue; }
                try
                {
                    t.Advance(t.unscaled ? unscaledDt : dt);
                }
                catch (Exception e)
                {
                    // Like DOTween's safe mode: a tween that throws is dropped and the rest go on.
                    Debug.LogException(e);
                    t.DoKill();
                }
            }
            work.Clear();
        }

        internal static void Safe(Tween nested, float local)
        {
            try
            {
                nested.GotoElapsed(local);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Invoke(TweenCallback cb)
        {
            if (cb == null) return;
            try
            {
                cb();
            }
            catch (Exception e)
            {
                // Logged, and the tween goes on, as in DOTween's safe mode.
                Debug.LogException(e);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tween of one value: T1 is the target's type, T2 the start and end values' type.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal Func<T1> getter;
        internal Action<T1> setter;
        internal Func<T1, T2> capture;
        internal Func<T2, T2, float, T1> lerp;
        internal T2 startValue;
        internal T2 endValue;
        internal bool hasStart;
        // Makes the end value from the captured start (e.g. the shortest rotation).
        internal Func<T2, T2, T2> fixEnd;
        T2 rawEnd;

        internal TweenerCore(Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<T1, T2> capture, Func<T2, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.rawEnd = endValue;
            this.duration = duration;
            this.capture = capture;
            this.lerp = lerp;
        }

        public TweenerCore<T1, T2, TPlugOptions> ChangeStartValue(T2 newStartValue, float newDuration = -1)
        {
            startValue = newStartValue;
            hasStart = true;
            if (fixEnd != null) endValue = fixEnd(startValue, rawEnd);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }

        public TweenerCore<T1, T2, TPlugOptions> ChangeEndValue(T2 newEndValue, float newDuration = -1)
        {
            rawEnd = newEndValue;
            endValue = hasStart && fixEnd != null ? fixEnd(startValue, rawEnd) : newEndValue;
            if (newDuration > 0f) duration = newDuration;
            return this;
        }

        public TweenerCore<T1, T2, TPlugOptions> ChangeValues(T2 newStartValue, T2 newEndValue, float newDuration = -1)
        {
            rawEnd = newEndValue;
            endValue = newEndValue;
            return ChangeStartValue(newStartValue, newDuration);
        }

        internal override void Startup()
        {
            if (hasStart) return;
            if (TargetGone()) return;
            startValue = capture(getter());
            hasStart = true;
            if (fixEnd != null) endValue = fixEnd(startValue, rawEnd);
        }

        internal override void ApplyLoop(float pos, int loopIndex)
        {
            if (TargetGone())
            {
                if (parent == null) DoKill();
                return;
            }
            float t = duration > 0f ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) t = 1f - t;
            setter(lerp(startValue, endValue, Evaluate(ease, t)));
        }

        internal override void RewindVisual()
        {
            if (TargetGone()) return;
            setter(lerp(startValue, endValue, 0f));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Empty here. In DOTween these carry settings such as snapping and axis constraint, which this
    /// stub cannot take.
    /// </summary>
    public struct VectorOptions { }
    public struct FloatOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>Only imported by the game; no path tweens are used.</summary>
    public class Path { }
}
