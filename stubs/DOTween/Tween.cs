// Stand-in for DOTween (DG.Tweening): not the plug-in's code; tweens advanced by the frame loop, only the members the game calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T newValue);
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    /// <summary>
    /// Has none of DOTween's Flash eases or its internal values, so only the eases listed here
    /// exist in this stub.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, position, overshoot = DOTween.defaultEaseOvershootOrAmplitude, period = DOTween.defaultEasePeriod;
        internal Ease ease = DOTween.defaultEaseType;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal bool active = true, playing = true, started, backwards;
        internal TweenCallback onComplete, onUpdate;

        protected abstract void Startup();
        protected abstract void Apply(float p);

        internal void Step(float dt)
        {
            if (!active || !playing)
                return;
            if (target is UnityEngine.Object o && o == null)
            {
                Kill(false);
                return;
            }
            if (!started)
            {
                started = true;
                if (!Guard(Startup))
                    return;
            }
            bool done = false;
            if (backwards)
            {
                position -= dt;
                while (position < 0f && completedLoops > 0)
                {
                    completedLoops--;
                    position += duration;
                }
                if (position <= 0f)
                {
                    position = 0f;
                    playing = false;
                }
            }
            else
            {
                position += dt;
                while (position >= duration)
                {
                    if (duration <= 0f || (loops >= 0 && completedLoops >= loops - 1))
                    {
                        position = duration;
                        done = true;
                        break;
                    }
                    position -= duration;
                    completedLoops++;
                }
            }
            if (!Guard(Render))
                return;
            Call(onUpdate);
            if (done && active)
            {
                playing = false;
                Call(onComplete);
                Kill(false);
            }
        }

        private void Render()
        {
            bool mirrored = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
            float t = mirrored ? duration - position : position;
            Apply(duration <= 0f ? (mirrored ? 0f : 1f) : EaseManager.Evaluate(ease, null, t, duration, overshoot, period));
        }

        internal void Kill(bool complete)
        {
            if (!active)
                return;
            if (complete)
            {
                if (!started)
                {
                    started = true;
                    Guard(Startup);
                }
                position = duration;
                completedLoops = loops < 0 ? 0 : loops - 1;
                Guard(Render);
                Call(onComplete);
            }
            active = false;
            playing = false;
            TweenManager.Remove(this);
        }

        private bool Guard(Action a)
        {
            try
            {
                a();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween: tween killed after an error in its target: " + e);
                Kill(false);
                return false;
            }
        }

        private static void Call(TweenCallback cb)
        {
            try
            {
                cb?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween: error in a tween callback: " + e);
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            TweenManager.Add(this);
        }

        protected override void Startup() => startup?.Invoke();
        protected override void Apply(float p) => apply(p);
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly Action hook = Update;

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (!EngineLoop.UpdateHooks.Contains(hook))
                EngineLoop.UpdateHooks.Add(hook);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
                t.Step(dt);
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = getter(), p => setter(lerp(start, endValue, p)));
        }
    }

    public static class DOVirtual
    {
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
            => from + (to - from) * EaseManager.Evaluate(easeType, null, lifetimePercentage, 1f, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        /// <summary>
        /// Returns nothing, whereas DOTween's Pause returns the tween so calls can be chained.
        /// </summary>
        public static void Pause(this Tween t)
        {
            if (t != null)
                t.playing = false;
        }

        /// <summary>
        /// Returns nothing, whereas DOTween's Play returns the tween so calls can be chained.
        /// </summary>
        public static void Play(this Tween t)
        {
            if (t != null && t.active)
                t.playing = true;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active)
                return;
            t.backwards = true;
            t.playing = true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onUpdate = action;
            return t;
        }
    }
}
