// Stand-in for DOTween (DG.Tweening TweenSettingsExtensions and TweenExtensions): settings, callbacks and tween control.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (t != null && t.active && !t.started) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, string stringId) where T : Tween { if (t != null && t.active) { t.stringId = stringId; t.id = stringId; } return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null && t.active) t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { return SetLoops(t, loops, (LoopType?)loopType); }
        private static T SetLoops<T>(T t, int loops, LoopType? loopType) where T : Tween
        {
            if (t == null || !t.active || t.started) return t;
            if (loops < -1) loops = -1;
            else if (loops == 0) loops = 1;
            t.loops = loops;
            if (loopType.HasValue) t.loopType = loopType.Value;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            t.customEase = null;
            t.easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
            t.easePeriod = DOTween.defaultEasePeriod;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null || !t.active || animCurve == null) return t;
            t.easeType = Ease.INTERNAL_Custom;
            t.customEase = new AnimationCurveEase { evaluate = x => animCurve.Evaluate(x) };
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return SetUpdate(t, DOTween.defaultUpdateType, isIndependentUpdate); }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.updateType = updateType;
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.started) return t;
            // Negative delays become 0, and a Sequence just gets the same delay field; DOTween
            // instead prepends an interval when the tween is a Sequence.
            t.delay = Math.Max(0f, delay);
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t == null || !t.active || t.started || t is Sequence) return t;
            t.isRelative = isRelative;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onPlay = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onKill = action; return t; }

        public static Tweener From(this Tweener t, bool isRelative)
        {
            if (t == null || !t.active || t.started) return t;
            TweenerCoreFrom.MakeFrom(t, isRelative);
            return t;
        }
    }

    internal static class TweenerCoreFrom
    {
        /// <summary>
        /// Only Vector3 tweens without a custom handler, float tweens and Color tweens are reversed
        /// here, and any other tweener, such as a Quaternion rotation or a string tween, comes back
        /// unchanged; DOTween supports From on every tweener.
        /// </summary>
        internal static void MakeFrom(Tweener t, bool isRelative)
        {
            TweenerCore<Vector3> v = t as TweenerCore<Vector3>;
            if (v != null && v.custom == null)
            {
                Vector3 current = v.getter();
                Vector3 from = isRelative ? current + v.endValue : v.endValue;
                v.endValue = current;
                v.ChangeStartValue(from);
                v.setter(from);
                return;
            }
            TweenerCore<float> f = t as TweenerCore<float>;
            if (f != null)
            {
                float current = f.getter();
                float from = isRelative ? current + f.endValue : f.endValue;
                f.endValue = current;
                f.ChangeStartValue(from);
                f.setter(from);
                return;
            }
            TweenerCore<Color> c = t as TweenerCore<Color>;
            if (c != null)
            {
                Color current = c.getter();
                Color from = isRelative ? current + c.endValue : c.endValue;
                c.endValue = current;
                c.ChangeStartValue(from);
                c.setter(from);
            }
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            DOTween.KillTween(t, complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            if (t.isPlaying)
            {
                t.isPlaying = false;
                t.Fire(t.onPause);
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            // Only isPlaying changes here and no callback fires, so this call never runs an OnPlay
            // handler; DOTween's Play also fires onPlay when a tween that has already played
            // resumes.
            if (!t.isComplete) t.isPlaying = true;
            return t;
        }
        public static bool IsActive(this Tween t) { return t != null && t.active; }
    }
}
