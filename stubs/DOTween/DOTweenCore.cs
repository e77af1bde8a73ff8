// Stand-in for DOTween (DG.Tweening core): Tween, Tweener, Sequence, DOTween, Ease, LoopType; tweens run on the simulated clock (Engine.Tick).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// FastBeyond360 is absent here, while DOTween's RotateMode also offers it for rotations past a
    /// full turn.
    /// </summary>
    public enum RotateMode { Fast, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// PathMode here has only Ignore and Full3D, while DOTween's also has TopDown2D and
    /// Sidescroller2D.
    /// </summary>
    public enum PathMode { Ignore, Full3D }
    /// <summary>
    /// Only None exists, so no text scrambling can be asked for; DOTween's ScrambleMode also has
    /// All, Uppercase, Lowercase, Numerals and Custom.
    /// </summary>
    public enum ScrambleMode { None }
    /// <summary>
    /// Verbose is absent here; DOTween's LogBehaviour has Default, Verbose and ErrorsOnly.
    /// </summary>
    public enum LogBehaviour { Default, ErrorsOnly }
    /// <summary>
    /// Only Normal and Manual exist, while DOTween also has Late and Fixed. OnTick skips Manual
    /// tweens and advances every other tween on the same tick.
    /// </summary>
    public enum UpdateType { Normal, Manual }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public string stringId;
        public int intId = -1;
        public object target;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill, onStart;

        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = DOTween.defaultEaseType;
        internal AnimationCurveEase customEase;
        internal float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
        internal float easePeriod = DOTween.defaultEasePeriod;
        internal bool isRelative;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool isIndependentUpdate;
        internal UpdateType updateType = UpdateType.Normal;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;
        internal bool playedOnce;
        internal float elapsed;
        internal int completedLoops;
        internal Sequence sequenceParent;
        internal UnityEngine.Object owner;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        internal abstract void Startup();
        internal abstract void Apply(int loopIndex, float easedT, float rawT);

        internal bool Update(float dt)
        {
            if (!active || !isPlaying) return false;
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onPlay);
                if (!active) return false;
            }
            Goto(elapsed + dt * timeScale, false);
            return true;
        }

        internal void Goto(float newElapsed, bool fromParent)
        {
            if (!active) return;
            if (newElapsed < 0f) newElapsed = 0f;
            elapsed = newElapsed;
            if (elapsed < delay)
            {
                if (started) ApplyAt(0, 0f);
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                Fire(onStart);
                if (!active) return;
            }
            float t = Math.Max(0f, elapsed - delay);
            if (loops >= 0 && (duration <= 0f || t >= duration * loops))
            {
                if (!isComplete) FinishAllLoops();
                return;
            }
            if (duration <= 0f)
            {
                ApplyAt(0, 1f);
                Fire(onUpdate);
                Fire(onStepComplete);
                return;
            }
            int loopIndex = (int)(t / duration);
            float pos = t - loopIndex * duration;
            isComplete = false;
            while (completedLoops < loopIndex && active)
            {
                ApplyAt(completedLoops, 1f);
                completedLoops++;
                Fire(onStepComplete);
                if (this is Sequence) ((Sequence)this).OnLoopRestart();
            }
            if (completedLoops > loopIndex) completedLoops = loopIndex;
            if (!active) return;
            ApplyAt(loopIndex, pos / duration);
            Fire(onUpdate);
        }

        private void FinishAllLoops()
        {
            int last = Math.Max(0, loops - 1);
            while (completedLoops < last && active)
            {
                ApplyAt(completedLoops, 1f);
                completedLoops++;
                Fire(onStepComplete);
                if (this is Sequence) ((Sequence)this).OnLoopRestart();
            }
            if (!active) return;
            ApplyAt(last, 1f);
            completedLoops = Math.Max(loops, 1);
            isComplete = true;
            Fire(onUpdate);
            if (!active) return;
            Fire(onStepComplete);
            if (!active) return;
            Fire(onComplete);
            if (sequenceParent == null && autoKill && active) DOTween.KillTween(this, false);
        }

        internal void ApplyAt(int loopIndex, float rawT)
        {
            float t = rawT;
            if (loopType == LoopType.Yoyo && (loopIndex % 2) == 1) t = 1f - t;
            float e = EaseManager.Evaluate(this, t);
            Apply(loopType == LoopType.Incremental ? loopIndex : 0, e, t);
        }

        internal void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e)
            {
                Engine.Errors.Add(e);
                Debug.LogException(e);
            }
        }

        internal void CompleteNow(bool withCallbacks)
        {
            if (!active || loops < 0 || isComplete) return;
            if (!started)
            {
                started = true;
                Startup();
                Fire(onStart);
                if (!active) return;
            }
            elapsed = FullDuration;
            FinishAllLoops();
        }

        internal virtual void ResetToStart()
        {
            elapsed = 0f;
            completedLoops = 0;
            isComplete = false;
            if (started) ApplyAt(0, 0f);
        }

        internal bool IsOwnerGone()
        {
            if (!ReferenceEquals(owner, null) && owner == null) return true;
            UnityEngine.Object o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public class TweenerCore<T> : Tweener
    {
        public DOGetter<T> getter;
        public DOSetter<T> setter;
        public T startValue;
        public T endValue;
        public T changeValue;
        internal Func<T, T, T> add;
        internal Func<T, T, T> sub;
        internal Func<T, float, T> scale;
        internal Func<T, T, int, float, T> custom;
        internal Action<TweenerCore<T>> onStartup;
        internal bool hasStartValue;

        internal override void Startup()
        {
            if (!hasStartValue) startValue = getter();
            if (onStartup != null) onStartup(this);
            if (isRelative && add != null) endValue = add(startValue, endValue);
            if (sub != null) changeValue = sub(endValue, startValue);
        }

        internal override void Apply(int loopIndex, float easedT, float rawT)
        {
            T value;
            if (custom != null) value = custom(startValue, endValue, loopIndex, easedT);
            else
            {
                T baseValue = loopIndex > 0 ? add(startValue, scale(changeValue, loopIndex)) : startValue;
                value = add(baseValue, scale(changeValue, easedT));
            }
            if (DOTween.useSafeMode)
            {
                try { setter(value); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: target or field is missing/null, tween killed: " + e.Message);
                    DOTween.KillTween(this, false);
                }
            }
            else setter(value);
        }
        public TweenerCore<T> ChangeStartValue(T newStartValue) { startValue = newStartValue; hasStartValue = true; if (started && sub != null) changeValue = sub(endValue, startValue); return this; }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastPos;

        internal Sequence() { easeType = Ease.Linear; }

        internal override void Startup() { lastPos = -1f; }

        internal void OnLoopRestart()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item it = items[i];
                it.fired = false;
                if (it.tween != null && it.tween.started) it.tween.ResetToStart();
            }
            lastPos = -1f;
        }

        internal override void Apply(int loopIndex, float easedT, float rawT)
        {
            float pos = easedT * duration;
            if (pos < lastPos)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item it = items[i];
                    if (it.at > pos) it.fired = false;
                    if (it.tween != null && it.tween.started && it.at + it.tween.FullDuration > pos)
                        it.tween.Goto(Math.Max(0f, pos - it.at), true);
                }
                lastPos = pos;
                return;
            }
            foreach (Item it in items.OrderBy(x => x.at))
            {
                if (!active) return;
                if (it.callback != null)
                {
                    if (!it.fired && pos >= it.at) { it.fired = true; Fire(it.callback); }
                    continue;
                }
                if (pos >= it.at && it.tween.active)
                {
                    if (it.tween.isComplete && pos - it.at >= it.tween.FullDuration) continue;
                    if (!it.tween.playedOnce) { it.tween.playedOnce = true; it.tween.Fire(it.tween.onPlay); }
                    it.tween.Goto(pos - it.at, true);
                }
            }
            lastPos = pos;
        }

        internal override void ResetToStart()
        {
            base.ResetToStart();
            OnLoopRestart();
        }

        internal void KillChildren()
        {
            foreach (Item it in items)
            {
                if (it.tween != null && it.tween.active)
                {
                    it.tween.active = false;
                    it.tween.Fire(it.tween.onKill);
                }
            }
        }
    }

    internal class AnimationCurveEase
    {
        public Func<float, float> evaluate;
    }

    internal class DOTweenInitResult : IDOTweenInit
    {
        /// <summary>
        /// Only records the two numbers, which nothing here reads, so the tween list grows without
        /// limit. DOTween instead sizes its tween pools to them.
        /// </summary>
        public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            DOTween.tweenersCapacity = tweenersCapacity;
            DOTween.sequencesCapacity = sequencesCapacity;
            return this;
        }
    }

    public class DOTween
    {
        public static bool useSafeMode = true;
        public static float timeScale = 1f;
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
        public static UpdateType defaultUpdateType = UpdateType.Normal;
        public static bool defaultTimeScaleIndependent;
        public static AutoPlay defaultAutoPlay = AutoPlay.All;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static bool defaultRecyclable;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        internal static int tweenersCapacity = 200;
        internal static int sequencesCapacity = 50;
        internal static bool initialized;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly Func<bool> busyCheck = IsBusy;

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            initialized = true;
            // The flag is stored, but no tween is ever pooled or reused, whereas DOTween recycles
            // killed tweens when recycling is on.
            if (recycleAllByDefault.HasValue) defaultRecyclable = recycleAllByDefault.Value;
            if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
            Hook();
            return new DOTweenInitResult();
        }

        private static void Hook()
        {
            Engine.Tick -= OnTick;
            Engine.Tick += OnTick;
            if (!Engine.BusyChecks.Contains(busyCheck)) Engine.BusyChecks.Add(busyCheck);
        }

        internal static T Register<T>(T t) where T : Tween
        {
            initialized = true;
            Hook();
            if (defaultTimeScaleIndependent) t.isIndependentUpdate = true;
            t.loopType = defaultLoopType;
            if (defaultAutoPlay == AutoPlay.None || (defaultAutoPlay == AutoPlay.AutoPlaySequences && !(t is Sequence)) || (defaultAutoPlay == AutoPlay.AutoPlayTweeners && t is Sequence))
                t.isPlaying = false;
            tweens.Add(t);
            return t;
        }

        private static bool IsBusy()
        {
            foreach (Tween t in tweens)
            {
                if (t.active && t.isPlaying && t.loops >= 0 && !t.isComplete && !t.IsOwnerGone()) return true;
            }
            return false;
        }

        private static void OnTick()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime * timeScale;
            float udt = Time.unscaledDeltaTime * timeScale;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active) { tweens.Remove(t); continue; }
                if (t.IsOwnerGone()) { KillTween(t, false); continue; }
                if (t.updateType == UpdateType.Manual) continue;
                t.Update(t.isIndependentUpdate ? udt : dt);
            }
            tweens.RemoveAll(x => !x.active);
        }

        internal static void KillTween(Tween t, bool complete)
        {
            if (t == null || !t.active) return;
            if (t.sequenceParent != null) return;
            if (complete) t.CompleteNow(true);
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            tweens.Remove(t);
            Sequence s = t as Sequence;
            if (s != null) s.KillChildren();
            t.Fire(t.onKill);
        }

        private static bool Matches(Tween t, object targetOrId)
        {
            if (targetOrId == null) return false;
            if (t.target != null && (ReferenceEquals(t.target, targetOrId) || t.target.Equals(targetOrId))) return true;
            if (t.id != null && (ReferenceEquals(t.id, targetOrId) || t.id.Equals(targetOrId))) return true;
            if (t.stringId != null && targetOrId is string && t.stringId == (string)targetOrId) return true;
            if (t.intId != -1 && targetOrId is int && t.intId == (int)targetOrId) return true;
            return false;
        }

        private static List<Tween> Filter(object targetOrId)
        {
            return tweens.Where(t => t.active && Matches(t, targetOrId)).ToList();
        }

        public static TweenerCore<float> To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            TweenerCore<float> t = TweenFactory.Float(() => v, x => { v = x; setter(x); }, endValue, duration);
            t.owner = setter.Target as UnityEngine.Object;
            return t;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = Filter(targetOrId);
            foreach (Tween t in found) KillTween(t, complete);
            return found.Count;
        }

        public static int Play(object targetOrId)
        {
            List<Tween> found = Filter(targetOrId).Where(t => !t.isPlaying && !t.isComplete).ToList();
            foreach (Tween t in found) t.isPlaying = true;
            return found.Count;
        }

        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in tweens.ToArray())
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
            if (destroy)
            {
                initialized = false;
                Engine.Tick -= OnTick;
                Engine.BusyChecks.Remove(busyCheck);
            }
        }
    }
}
