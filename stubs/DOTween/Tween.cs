// Stands in for DOTween (DG.Tweening): tweens that run with the engine's frames. Each frame a hidden
// driver advances every playing tween by Time.deltaTime, eases it, writes it to its target through the
// setter, counts loops (Restart, Yoyo, Incremental) and completes and kills it at the end.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only these values; DOTween's Ease has many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        InOutSine,
        OutQuad,
        InOutQuad,
        InOutCubic,
        InOutCirc
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    /// <summary>
    /// This stub has only Default; DOTween also has Verbose and ErrorsOnly.
    /// </summary>
    public enum LogBehaviour
    {
        Default
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal float position;
        internal int loops = 1;
        internal int completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true;
        internal bool begun;
        internal object target;

        public bool hasLoops => loops == -1 || loops > 1;

        internal abstract void Apply(float easedTime, int loopIndex);

        internal abstract void Begin();

        /// <summary>Advances by dt seconds; returns false once the tween has ended.</summary>
        internal bool Advance(float dt)
        {
            if (!active) return false;
            if (target is UnityEngine.Object o && o == null)
            {
                // The target was destroyed: the tween dies quietly, as in safe mode.
                TweenManager.Kill(this);
                return false;
            }

            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return true;
                dt = elapsedDelay - delay;
            }

            if (!begun)
            {
                begun = true;
                Begin();
            }

            position += dt;
            while (duration <= 0 || position >= duration)
            {
                position = duration <= 0 ? 0 : position - duration;
                Apply(EaseTime(1f, completedLoops), completedLoops);
                completedLoops++;
                if (loops != -1 && completedLoops >= loops)
                {
                    onComplete?.Invoke();
                    if (active) TweenManager.Kill(this);
                    return false;
                }

                if (!active) return false;
                if (duration <= 0) return true;
            }

            Apply(EaseTime(position / duration, completedLoops), completedLoops);
            return true;
        }

        internal float EaseTime(float t, int loopIndex)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1 - t;
            return Evaluate(ease, t);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2
                        : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public static class TweenExtensions
    {
        // Every caller kills without completing.
        public static void Kill(this Tween t, bool complete = false) => TweenManager.Kill(t);

        public static int CompletedLoops(this Tween t) => t.completedLoops;

        public static int Loops(this Tween t) => t.loops;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // Tweens are never reused here, so being recyclable changes nothing.
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween => t;

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }
    }

    public static class DOTween
    {
        // Safe mode is always on here (a tween of a destroyed target dies quietly), the log is the console's
        // and tweens are never reused.
        public static void Init(bool? recycleAllByDefault, bool? useSafeMode, LogBehaviour? logBehaviour)
        {
        }

        // The list of playing tweens grows as it needs to.
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter,
            DOSetter<float> setter, float endValue, float duration) =>
            TweenManager.Add(new TweenerCore<float, float, Plugins.Options.FloatOptions>(getter, setter, endValue,
                duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => b - a));

        public static TweenerCore<Vector2, Vector2, Plugins.Options.VectorOptions> To(DOGetter<Vector2> getter,
            DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Vector2, Vector2, Plugins.Options.VectorOptions>(getter, setter,
                endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => b - a));

        public static TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions> To(DOGetter<Vector3> getter,
            DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions>(getter, setter,
                endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => b - a));

        public static TweenerCore<Color, Color, Plugins.Options.ColorOptions> To(DOGetter<Color> getter,
            DOSetter<Color> setter, Color endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Color, Color, Plugins.Options.ColorOptions>(getter, setter, endValue,
                duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => b - a));
    }

    /// <summary>Keeps the playing tweens and advances them once a frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenDriver _driver;

        internal static T Add<T>(T tween) where T : Tween
        {
            Tweens.Add(tween);
            if (_driver == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<TweenDriver>();
            }

            return tween;
        }

        internal static void Update(float dt)
        {
            foreach (var tween in Tweens.ToArray())
                if (tween.active)
                    tween.Advance(dt);
        }

        internal static void Kill(Tween t)
        {
            if (t == null || !t.active) return;
            t.active = false;
            Tweens.Remove(t);
            t.onKill?.Invoke();
        }
    }

    /// <summary>The hidden object whose Update runs the tweens each frame.</summary>
    internal class TweenDriver : MonoBehaviour
    {
        private void Update() => TweenManager.Update(Time.deltaTime);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween from the getter's value at start to the end value.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> _getter;
        private readonly DOSetter<T1> _setter;
        private readonly Func<T1, T1, float, T1> _lerp;
        private readonly Func<T1, T1, T1> _add;
        private readonly Func<T1, T1, T1> _diff;
        public T1 startValue;
        public T2 endValue;
        private T1 _end;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T1, float, T1> lerp, Func<T1, T1, T1> add, Func<T1, T1, T1> diff)
        {
            _getter = getter;
            _setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            _lerp = lerp;
            _add = add;
            _diff = diff;
        }

        internal Func<T1, float, T1> Shake { get; set; }

        internal override void Begin()
        {
            startValue = _getter();
            _end = endValue is T1 e ? e : startValue;
        }

        internal override void Apply(float easedTime, int loopIndex)
        {
            if (Shake != null)
            {
                _setter(Shake(startValue, easedTime));
                return;
            }

            var start = startValue;
            var end = _end;
            if (loopType == LoopType.Incremental)
            {
                // Each loop starts where the previous one ended.
                var step = _diff(startValue, _end);
                for (var i = 0; i < loopIndex; i++)
                {
                    start = _add(start, step);
                    end = _add(end, step);
                }
            }

            _setter(_lerp(start, end, easedTime));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }
}
