// Stand-in for DOTween (DG.Tweening) written from the game's callers: the tween core, Sequence, settings, DOTween and the frame hook.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only a subset of DOTween's eases; DOTween also has others, such as InOutQuad, InCubic and
    /// Flash.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuart, OutQuint, OutCirc, InBack, OutBack, OutElastic, OutBounce }

    /// <summary>
    /// DOTween also has an Incremental loop type; only Restart and Yoyo exist in this stub.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and LocalAxisAdd; only Fast exists
    /// here.
    /// </summary>
    public enum RotateMode { Fast }

    /// <summary>
    /// DOTween's LogBehaviour also has Verbose and ErrorsOnly; only Default exists here.
    /// </summary>
    public enum LogBehaviour { Default }

    /// <summary>A pair of colours (a LineRenderer's start and end colour).</summary>
    public struct Color2
    {
        public Color ca;
        public Color cb;

        public Color2(Color p_ca, Color p_cb)
        {
            ca = p_ca;
            cb = p_cb;
        }
    }

    /// <summary>
    /// A tween's time runs from 0 (creation, or its place in a Sequence) through its delay and its loops.
    /// Start values are read when the delay has passed; a finished tween is killed by the runner.
    /// </summary>
    public abstract class Tween
    {
        internal object m_target;
        internal float m_duration;
        internal float m_delay;
        internal int m_loops = 1;
        internal LoopType m_loopType;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onStart;
        internal TweenCallback m_onComplete;
        internal float m_pos = -1f;
        internal float m_at;
        internal int m_loop;
        internal bool m_started;
        internal bool m_complete;
        internal bool m_killed;
        internal bool m_paused;

        /// <summary>Reads the start values.</summary>
        internal abstract void Begin();

        /// <summary>Shows the eased progress (0 = start, 1 = end; eases may overshoot).</summary>
        internal abstract void Render(float p_progress);

        internal float Length
        {
            get { return m_loops < 0 ? float.PositiveInfinity : m_delay + m_duration * m_loops; }
        }

        /// <summary>Puts the tween at p_time (delay included); negative means not reached yet.</summary>
        internal void Goto(float p_time)
        {
            if (m_target is UnityEngine.Object obj && obj == null)
            {
                m_killed = true;
                return;
            }
            if (p_time < 0f)
            {
                if (!m_started)
                    return;
                p_time = 0f;
            }
            float full = Length;
            if (p_time > full)
                p_time = full;
            if (p_time == m_pos)
                return;
            m_pos = p_time;
            if (p_time < m_delay)
            {
                if (m_started)
                    Render(0f);
                return;
            }
            if (!m_started)
            {
                m_started = true;
                Begin();
                Call(m_onStart);
            }
            float t = p_time - m_delay;
            float n = 1f;
            int loop = m_loops > 0 ? m_loops - 1 : 0;
            if (m_duration > 0f && p_time < full)
            {
                loop = (int)(t / m_duration);
                n = t / m_duration - loop;
            }
            if (loop > m_loop)
                Render(Evaluate(m_loopType == LoopType.Yoyo && (m_loop & 1) == 1 ? 0f : 1f));
            m_loop = loop;
            if (m_loopType == LoopType.Yoyo && (loop & 1) == 1)
                n = 1f - n;
            Render(Evaluate(n));
            if (p_time < full)
                m_complete = false;
            else if (!m_complete)
            {
                m_complete = true;
                Call(m_onComplete);
            }
        }

        // As DOTween does, an exception in a callback is logged and the tweens go on.
        private static void Call(TweenCallback p_callback)
        {
            try { p_callback?.Invoke(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        private float Evaluate(float p_t)
        {
            if (p_t <= 0f)
                return 0f;
            if (p_t >= 1f)
                return 1f;
            const float c1 = 1.70158f;
            const float c3 = c1 + 1f;
            float u = 1f - p_t;
            switch (m_ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(p_t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(p_t * MathF.PI / 2f);
                case Ease.InOutSine: return (1f - MathF.Cos(MathF.PI * p_t)) / 2f;
                case Ease.InQuad: return p_t * p_t;
                case Ease.OutQuad: return 1f - u * u;
                case Ease.InOutQuart: return p_t < 0.5f ? 8f * p_t * p_t * p_t * p_t : 1f - 8f * u * u * u * u;
                case Ease.OutQuint: return 1f - u * u * u * u * u;
                case Ease.OutCirc: return MathF.Sqrt(1f - u * u);
                case Ease.InBack: return c3 * p_t * p_t * p_t - c1 * p_t * p_t;
                case Ease.OutBack: return 1f - c3 * u * u * u + c1 * u * u;
                case Ease.OutElastic: return MathF.Pow(2f, -10f * p_t) * MathF.Sin((10f * p_t - 0.75f) * 2f * MathF.PI / 3f) + 1f;
                case Ease.OutBounce:
                    if (p_t < 1f / 2.75f)
                        return 7.5625f * p_t * p_t;
                    if (p_t < 2f / 2.75f)
                        return 7.5625f * (p_t -= 1.5f / 2.75f) * p_t + 0.75f;
                    if (p_t < 2.5f / 2.75f)
                        return 7.5625f * (p_t -= 2.25f / 2.75f) * p_t + 0.9375f;
                    return 7.5625f * (p_t -= 2.625f / 2.75f) * p_t + 0.984375f;
                default: return p_t;
            }
        }

        /// <summary>Back to the start values, paused.</summary>
        internal void Rewind()
        {
            if (m_started)
                Render(0f);
            m_pos = -1f;
            m_loop = 0;
            m_started = false;
            m_complete = false;
            m_paused = true;
        }

        /// <summary>
        /// Returns nothing in this stub; DOTween's Play is an extension that returns the tween for
        /// chaining.
        /// </summary>
        public void Play()
        {
            m_paused = false;
        }

        /// <summary>Duration with loops, delay left out.</summary>
        public float Duration()
        {
            // Takes no includeLoops argument here, unlike DOTween's Duration, whose includeLoops
            // defaults to true.
            return m_loops < 0 ? float.PositiveInfinity : m_duration * m_loops;
        }

        public YieldInstruction WaitForCompletion()
        {
            return new WaitWhile(() => !m_killed && !m_complete);
        }
    }

    /// <summary>One value from its start to its end: p_begin reads the start and returns what shows a progress.</summary>
    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> m_begin;
        private Action<float> m_apply;

        internal Tweener(object p_target, float p_duration, Func<Action<float>> p_begin)
        {
            m_target = p_target;
            m_duration = p_duration;
            m_begin = p_begin;
            TweenRunner.s_tweens.Add(this);
            if (p_duration <= 0f)
            {
                m_apply = p_begin();
                m_apply(1f);
            }
        }

        internal override void Begin()
        {
            m_apply = m_begin();
        }

        internal override void Render(float p_progress)
        {
            m_apply(p_progress);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_items = new List<Tween>();
        private float m_lastAt;
        private float m_time;

        internal Sequence()
        {
            m_ease = Ease.Linear;
            TweenRunner.s_tweens.Add(this);
        }

        public Sequence Append(Tween p_tween)
        {
            m_lastAt = m_duration;
            return Join(p_tween);
        }

        public Sequence Join(Tween p_tween)
        {
            TweenRunner.s_tweens.Remove(p_tween);
            p_tween.m_at = m_lastAt;
            m_items.Add(p_tween);
            m_duration = Math.Max(m_duration, m_lastAt + p_tween.Length);
            return this;
        }

        public Sequence AppendInterval(float p_interval)
        {
            m_duration += p_interval;
            return this;
        }

        public Sequence PrependInterval(float p_interval)
        {
            foreach (Tween item in m_items)
                item.m_at += p_interval;
            m_lastAt += p_interval;
            m_duration += p_interval;
            return this;
        }

        internal override void Begin()
        {
        }

        /// <summary>Items are put at the sequence's time, in order going forward and in reverse going back.</summary>
        internal override void Render(float p_progress)
        {
            float time = p_progress * m_duration;
            bool back = time < m_time;
            m_time = time;
            for (int i = 0; i < m_items.Count; i++)
            {
                Tween item = m_items[back ? m_items.Count - 1 - i : i];
                item.Goto(time - item.m_at);
            }
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween (nothing when it is null); p_complete first sends it to its end (not for infinite loops).</summary>
        public static void Kill(this Tween p_tween, bool p_complete = false)
        {
            if (p_tween == null || p_tween.m_killed)
                return;
            if (p_complete && p_tween.m_loops >= 0)
                p_tween.Goto(float.MaxValue);
            p_tween.m_killed = true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T p_tween, Ease p_ease) where T : Tween
        {
            p_tween.m_ease = p_ease;
            return p_tween;
        }

        /// <summary>p_loops -1 loops for ever.</summary>
        public static T SetLoops<T>(this T p_tween, int p_loops, LoopType p_loopType = LoopType.Restart) where T : Tween
        {
            p_tween.m_loops = p_loops;
            p_tween.m_loopType = p_loopType;
            return p_tween;
        }

        public static T SetDelay<T>(this T p_tween, float p_delay) where T : Tween
        {
            p_tween.m_delay = p_delay;
            return p_tween;
        }

        public static T OnStart<T>(this T p_tween, TweenCallback p_action) where T : Tween
        {
            p_tween.m_onStart = p_action;
            return p_tween;
        }

        /// <summary>Fires once, after the last loop.</summary>
        public static T OnComplete<T>(this T p_tween, TweenCallback p_action) where T : Tween
        {
            p_tween.m_onComplete = p_action;
            return p_tween;
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Ignores every argument and returns nothing in this stub; DOTween's Init sets up its
        /// engine, applies the recycling, safe mode and log settings and returns an IDOTweenInit
        /// for chaining.
        /// </summary>
        public static void Init(bool p_recycleAllByDefault, bool p_useSafeMode, LogBehaviour p_logBehaviour)
        {
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Takes a Func and an Action here and returns a plain Tweener; DOTween's To takes DOGetter
        /// and DOSetter delegates and returns a TweenerCore.
        /// </summary>
        public static Tweener To(Func<float> p_getter, Action<float> p_setter, float p_endValue, float p_duration)
        {
            return new Tweener(null, p_duration, () =>
            {
                float start = p_getter();
                return p_t => p_setter(ShortcutExtensions.Lerp(start, p_endValue, p_t));
            });
        }
    }

    /// <summary>The engine's frame driver calls Update(Time.deltaTime) once a frame; Clear forgets every tween.</summary>
    internal static class TweenRunner
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();

        internal static void Update(float p_deltaTime)
        {
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (!tween.m_killed && !tween.m_paused)
                    tween.Goto(Math.Max(tween.m_pos, 0f) + p_deltaTime);
                if (tween.m_complete)
                    tween.m_killed = true;
            }
            s_tweens.RemoveAll(p_tween => p_tween.m_killed);
        }

        internal static void Clear()
        {
            s_tweens.Clear();
        }

        /// <summary>Kills (p_kill) or rewinds the running tweens of p_target; returns how many.</summary>
        internal static int ForTarget(object p_target, bool p_kill, bool p_complete)
        {
            int count = 0;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (tween.m_killed || !ReferenceEquals(tween.m_target, p_target))
                    continue;
                if (p_kill)
                    tween.Kill(p_complete);
                else
                    tween.Rewind();
                count++;
            }
            return count;
        }
    }
}
