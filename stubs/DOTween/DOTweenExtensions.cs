// Stand-in for DOTween (DG.Tweening TweenSettingsExtensions and TweenExtensions): settings, callbacks, sequence building and tween control.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t) where T : Tween { return SetAutoKill(t, true); }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (t != null && t.active && !t.started) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { if (t != null && t.active) t.id = objectId; return t; }
        public static T SetId<T>(this T t, string stringId) where T : Tween { if (t != null && t.active) { t.stringId = stringId; t.id = stringId; } return t; }
        public static T SetId<T>(this T t, int intId) where T : Tween { if (t != null && t.active) { t.intId = intId; t.id = intId; } return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { if (t != null && t.active) t.owner = gameObject; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null && t.active) t.target = target; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { return SetLoops(t, loops, null); }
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

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            t.customEase = null;
            t.easeOvershootOrAmplitude = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            t.customEase = null;
            t.easeOvershootOrAmplitude = amplitude;
            t.easePeriod = period;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null || !t.active || animCurve == null) return t;
            t.easeType = Ease.INTERNAL_Custom;
            t.customEase = new AnimationCurveEase { evaluate = x => animCurve.Evaluate(x) };
            return t;
        }

        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween
        {
            if (t == null || !t.active || customEase == null) return t;
            t.easeType = Ease.INTERNAL_Custom;
            T tw = t;
            t.customEase = new AnimationCurveEase { evaluate = x => customEase(x, 1f, tw.easeOvershootOrAmplitude, tw.easePeriod) };
            return t;
        }

        public static T SetRecyclable<T>(this T t) where T : Tween { return t; }
        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween { return t; }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return SetUpdate(t, DOTween.defaultUpdateType, isIndependentUpdate); }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { return SetUpdate(t, updateType, DOTween.defaultTimeScaleIndependent); }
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
            t.delay = Math.Max(0f, delay);
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween { return SetRelative(t, true); }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t == null || !t.active || t.started || t is Sequence) return t;
            t.isRelative = isRelative;
            return t;
        }

        public static T SetSpeedBased<T>(this T t) where T : Tween { return SetSpeedBased(t, true); }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased) where T : Tween
        {
            if (t == null || !t.active || t.started || t is Sequence) return t;
            t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onPause = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onKill = action; return t; }
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween { if (t != null && t.active) t.onWaypointChange = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || !s.active) return s;
            float at = s.Duration_;
            s.Add(at, t);
            return s;
        }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (s == null || !s.active || t == null) return s;
            float d = t.FullDuration;
            s.ShiftAll(d);
            s.Add(0f, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s == null || !s.active) return s;
            s.Add(s.LastInsert, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s == null || !s.active) return s;
            s.Add(Math.Max(0f, atPosition), t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null || !s.active || s.started) return s;
            s.Duration_ = s.Duration_ + Math.Max(0f, interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s == null || !s.active || s.started) return s;
            s.ShiftAll(Math.Max(0f, interval));
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null || !s.active || callback == null) return s;
            s.AddCallback(s.Duration_, callback);
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null || !s.active || callback == null) return s;
            s.AddCallback(0f, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s == null || !s.active || callback == null) return s;
            s.AddCallback(Math.Max(0f, atPosition), callback);
            return s;
        }

        public static Tweener From(this Tweener t) { return From(t, false); }

        public static Tweener From(this Tweener t, bool isRelative)
        {
            if (t == null || !t.active || t.started) return t;
            TweenerCoreFrom.MakeFrom(t, isRelative);
            return t;
        }

        public static TweenerCore<float> From(this TweenerCore<float> t, float fromValue, bool setImmediately = true)
        {
            if (t == null || !t.active || t.started) return t;
            t.ChangeStartValue(fromValue);
            if (setImmediately) t.setter(fromValue);
            return t;
        }

        public static TweenerCore<Vector3> From(this TweenerCore<Vector3> t, Vector3 fromValue, bool setImmediately = true)
        {
            if (t == null || !t.active || t.started) return t;
            t.ChangeStartValue(fromValue);
            if (setImmediately) t.setter(fromValue);
            return t;
        }
    }

    internal static class TweenerCoreFrom
    {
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
        public static void Complete(this Tween t) { Complete(t, false); }
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.CompleteNow(withCallbacks);
        }

        public static void Flip(this Tween t) { }

        public static void ForceInit(this Tween t)
        {
            if (t == null || !t.active || t.started) return;
            t.started = true;
            t.Startup();
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (to < 0f) to = 0f;
            t.Goto(t.delay + to, false);
            if (t.active) t.isPlaying = andPlay;
        }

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
            if (!t.isComplete) t.isPlaying = true;
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active) return;
            RewindTween(t, true);
        }

        public static void PlayForward(this Tween t) { Play(t); }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            RestartTween(t, includeDelay);
        }

        internal static void RestartTween(Tween t, bool includeDelay)
        {
            t.ResetToStart();
            if (!includeDelay) t.elapsed = t.delay;
            t.isPlaying = true;
            t.Fire(t.onRewind);
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            RewindTween(t, includeDelay);
        }

        internal static void RewindTween(Tween t, bool includeDelay)
        {
            t.ResetToStart();
            if (!includeDelay) t.elapsed = t.delay;
            t.isPlaying = false;
            t.Fire(t.onRewind);
        }

        public static void SmoothRewind(this Tween t) { Rewind(t); }

        public static void TogglePause(this Tween t)
        {
            if (t == null || !t.active) return;
            if (t.isPlaying) Pause(t); else Play(t);
        }

        public static int CompletedLoops(this Tween t) { return t == null || !t.active ? 0 : t.completedLoops; }
        public static float Delay(this Tween t) { return t == null || !t.active ? 0f : t.delay; }
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (includeLoops) return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
            return t.duration;
        }
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            float e = Math.Max(0f, t.elapsed - t.delay);
            return includeLoops || t.duration <= 0f ? e : e - t.completedLoops * t.duration;
        }
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            float d = Duration(t, includeLoops);
            if (d <= 0f || float.IsInfinity(d)) return t.isComplete ? 1f : 0f;
            return Mathf.Clamp01(Elapsed(t, includeLoops) / d);
        }
        public static float ElapsedDirectionalPercentage(this Tween t) { return ElapsedPercentage(t, false); }
        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsBackwards(this Tween t) { return t != null && t.active && t.isBackwards; }
        public static bool IsComplete(this Tween t) { return t != null && t.active && t.isComplete; }
        public static bool IsInitialized(this Tween t) { return t != null && t.active && t.started; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying && !t.isComplete; }
        public static int Loops(this Tween t) { return t == null || !t.active ? 0 : t.loops; }

        public static IEnumerator WaitForCompletion(this Tween t)
        {
            while (t != null && t.active && !t.isComplete) yield return null;
        }

        public static IEnumerator WaitForKill(this Tween t)
        {
            while (t != null && t.active) yield return null;
        }

        public static IEnumerator WaitForStart(this Tween t)
        {
            while (t != null && t.active && !t.started) yield return null;
        }

        public static IEnumerator WaitForElapsedLoops(this Tween t, int elapsedLoops)
        {
            while (t != null && t.active && t.completedLoops < elapsedLoops) yield return null;
        }
    }
}
