// Stand-in for DOTween's DG.Tweening core (see README): tweens, sequences and eases, stepped each frame on the engine's virtual clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only four eases exist here, while DOTween has many more. OutQuad is the default, as in
    /// DOTween.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, OutQuad }

    /// <summary>
    /// Only None and Y exist here, unlike DOTween's AxisConstraint, which also has X, Z and W.
    /// </summary>
    public enum AxisConstraint { None, Y }

    public abstract class Tween
    {
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal bool speedBased;
        internal bool nested;
        internal bool done;
        internal int createdFrame;
        float elapsed;

        /// <summary>Advances by dt seconds; true once complete or killed.</summary>
        internal bool Step(float dt)
        {
            if (done)
                return true;
            if (!Alive)
                return done = true;
            elapsed += dt;
            if (elapsed < delay)
                return false;
            return done = Run(Math.Min(dt, elapsed - delay));
        }

        internal virtual bool Alive => true;

        protected abstract bool Run(float dt);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t >= 1f)
                return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                default: return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tweener whose start (and end) are read when it starts, after its delay.</summary>
    sealed class ValueTweener : Tweener
    {
        internal readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<(Action<float> apply, float distance)> startup;
        Action<float> apply;
        float length;
        float time;

        internal ValueTweener(UnityEngine.Object target, float duration, Func<(Action<float>, float)> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override bool Alive => target != null;

        protected override bool Run(float dt)
        {
            if (apply == null)
            {
                var (a, distance) = startup();
                apply = a;
                length = speedBased ? (duration > 0f ? distance / duration : 0f) : duration;
            }
            time += dt;
            var t = length <= 0f || time >= length - 1e-5f ? 1f : time / length;
            apply(Evaluate(ease, t));
            return t >= 1f;
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(Tween tween, float interval)> items = new List<(Tween, float)>();
        int index;
        float waited;

        protected override bool Run(float dt)
        {
            while (index < items.Count)
            {
                var (tween, interval) = items[index];
                if (tween != null ? !tween.Step(dt) : (waited += dt) < interval - 1e-5f)
                    return false;
                index++;
                waited = 0f;
                dt = 0f;
            }
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => TweenRunner.Add(new Sequence());
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            t.speedBased = true;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            t.nested = true;
            s.items.Add((t, 0f));
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.items.Add((null, interval));
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Gives a CustomYieldInstruction that is polled each frame, whereas DOTween's
        /// WaitForCompletion returns a YieldInstruction.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTween(t);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;

            public WaitForTween(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting => !tween.done;
        }
    }

    /// <summary>Hidden DontDestroyOnLoad object that steps the running tweens; made again when a scene reset destroys it.</summary>
    sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tween.createdFrame = Time.frameCount;
            instance.tweens.Add(tween);
            return tween;
        }

        /// <summary>Ends the running tweens of the target, as if complete for WaitForCompletion; the next Update drops them.</summary>
        internal static void Kill(UnityEngine.Object target)
        {
            foreach (var t in instance ? instance.tweens : new List<Tween>())
                if (t is ValueTweener v && v.target == target)
                    t.done = true;
        }

        void Update()
        {
            var frame = Time.frameCount;
            var dt = Time.deltaTime;
            tweens.RemoveAll(t => t.nested || (t.createdFrame < frame && t.Step(dt)));
        }

        void OnDestroy()
        {
            foreach (var t in tweens)
                t.done = true;
        }
    }
}
