// Stand-in for DOTween's DG.Tweening shortcuts (see README): DORotate, DOLookAt, DOFade, DOVerticalNormalizedPos, DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, () => endValue, duration);

        /// <summary>
        /// Takes no up vector, unlike DOTween's DOLookAt, which has an optional up argument after
        /// the axis constraint.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None) =>
            Rotate(target, () =>
            {
                var dir = towards - target.position;
                var euler = target.eulerAngles;
                if (axisConstraint != AxisConstraint.Y)
                    return dir == Vector3.zero ? euler : Quaternion.LookRotation(dir).eulerAngles;
                if (dir.x != 0f || dir.z != 0f)
                    euler.y = MathF.Atan2(dir.x, dir.z) * 180f / MathF.PI;
                return euler;
            }, duration);

        /// <summary>Kills the tweens that run on the target.</summary>
        public static void DOKill(this Component target) => TweenRunner.Kill(target);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Float(target, () => target.volume, v => target.volume = v, endValue, duration);

        /// <summary>Turns each axis the short way round, like DOTween's RotateMode.Fast.</summary>
        static Tweener Rotate(Transform target, Func<Vector3> end, float duration) =>
            TweenRunner.Add(new ValueTweener(target, duration, () =>
            {
                var start = target.eulerAngles;
                var e = end();
                var d = new Vector3(DeltaAngle(start.x, e.x), DeltaAngle(start.y, e.y), DeltaAngle(start.z, e.z));
                return (f => target.eulerAngles = f >= 1f ? e : start + d * f, d.magnitude);
            }));

        static float DeltaAngle(float from, float to)
        {
            var d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        internal static Tweener Float(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration) =>
            TweenRunner.Add(new ValueTweener(target, duration, () =>
            {
                var start = get();
                return (f => set(f >= 1f ? end : start + (end - start) * f), Math.Abs(end - start));
            }));
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ShortcutExtensions.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            ShortcutExtensions.Float(target, () => target.color.a, v =>
            {
                var c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Float(target, () => target.verticalNormalizedPosition,
                v => target.verticalNormalizedPosition = snapping ? MathF.Round(v) : v, endValue, duration);
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class Linear
    {
    }
}
