// Stand-in for UnityEngine animation and effects: Animation, AnimationState, AnimationClip, Animator, AnimationCurve, Gradient, ParticleSystem.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length;
        public float frameRate = 60f;
        public WrapMode wrapMode;
        public bool legacy = true;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float weight = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        internal float startedAt = -1f;

        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get { return startedAt < 0f ? 0f : (Time.time - startedAt) * speed; }
            set { startedAt = Time.time - (speed != 0f ? value / speed : 0f); }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : (startedAt < 0f ? 0f : 1f); }
            set { time = value * length; }
        }

        internal bool Playing
        {
            get
            {
                if (startedAt < 0f) return false;
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || (clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong))) return true;
                return speed != 0f && time < length;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable<AnimationState>
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly List<AnimationState> states = new List<AnimationState>();

        AnimationState State(string name)
        {
            var s = states.Find(x => x.name == name);
            if (s == null)
            {
                s = new AnimationState { name = name, wrapMode = wrapMode };
                if (clip != null && clip.name == name) s.clip = clip;
                states.Add(s);
            }
            return s;
        }

        public AnimationState this[string name] { get { return State(name); } }

        public bool isPlaying { get { return states.Exists(s => s.Playing); } }

        public int GetClipCount() { return states.FindAll(s => s.clip != null).Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            State(newName).clip = clip;
        }

        public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }

        public AnimationClip GetClip(string name)
        {
            var s = states.Find(x => x.name == name);
            return s != null ? s.clip : null;
        }

        public bool IsPlaying(string name)
        {
            var s = states.Find(x => x.name == name);
            return s != null && s.Playing;
        }

        public bool Play()
        {
            string n = clip != null ? clip.name : "";
            return Play(n);
        }

        public bool Play(string animation)
        {
            foreach (var other in states) { other.startedAt = -1f; other.enabled = false; }
            var s = State(animation);
            s.startedAt = Time.time;
            s.enabled = true;
            return true;
        }

        public bool Play(string animation, PlayMode mode) { return Play(animation); }

        public bool Play(PlayMode mode) { return Play(); }

        public void CrossFade(string animation) { Play(animation); }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public AnimationState PlayQueued(string animation) { Play(animation); return State(animation); }

        public void Rewind(string name) { var s = State(name); if (s.startedAt >= 0f) s.startedAt = Time.time; }

        public void Stop() { foreach (var s in states) { s.startedAt = -1f; s.enabled = false; } }

        public void Stop(string name) { var s = State(name); s.startedAt = -1f; s.enabled = false; }

        public void Sample() { }

        public IEnumerator<AnimationState> GetEnumerator() { return states.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return states.GetEnumerator(); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public int shortNameHash;
        public float normalizedTime;
        public float length;
        public float speed;
        internal string stateName;

        public bool IsName(string name) { return stateName == name; }
        public bool IsTag(string tag) { return false; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string currentState = "";

        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }

        public string currentStateName { get { return currentState; } }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentState = stateName;
            triggers.Clear();
        }

        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        public void Rebind() { bools.Clear(); ints.Clear(); floats.Clear(); triggers.Clear(); currentState = ""; }

        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo
            {
                stateName = currentState,
                fullPathHash = StringToHash(currentState),
                shortNameHash = StringToHash(currentState),
                normalizedTime = currentState == "" ? 0f : 1f,
                speed = speed
            };
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode preWrapMode;
        public WrapMode postWrapMode;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public int length { get { return keys.Length; } }

        public Keyframe this[int index] { get { return keys[index]; } }

        public int AddKey(float time, float value)
        {
            var list = new List<Keyframe>(keys) { new Keyframe(time, value) };
            list.Sort((a, b) => a.time.CompareTo(b.time));
            keys = list.ToArray();
            return list.FindIndex(k => k.time == time);
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                var a = keys[i];
                var b = keys[i + 1];
                if (time >= a.time && time <= b.time)
                {
                    float dt = b.time - a.time;
                    if (dt <= 0f) return b.value;
                    float t = (time - a.time) / dt;
                    float t2 = t * t, t3 = t2 * t;
                    float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
                    return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys ?? new GradientColorKey[0];
            this.alphaKeys = alphaKeys ?? new GradientAlphaKey[0];
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys.Length > 0)
            {
                c = colorKeys[colorKeys.Length - 1].color;
                if (time <= colorKeys[0].time) c = colorKeys[0].color;
                else
                    for (int i = 0; i < colorKeys.Length - 1; i++)
                        if (time >= colorKeys[i].time && time <= colorKeys[i + 1].time)
                        {
                            float span = colorKeys[i + 1].time - colorKeys[i].time;
                            float t = span > 0f ? (time - colorKeys[i].time) / span : 1f;
                            c = Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color, t);
                            break;
                        }
            }
            float a = 1f;
            if (alphaKeys.Length > 0)
            {
                a = alphaKeys[alphaKeys.Length - 1].alpha;
                if (time <= alphaKeys[0].time) a = alphaKeys[0].alpha;
                else
                    for (int i = 0; i < alphaKeys.Length - 1; i++)
                        if (time >= alphaKeys[i].time && time <= alphaKeys[i + 1].time)
                        {
                            float span = alphaKeys[i + 1].time - alphaKeys[i].time;
                            float t = span > 0f ? (time - alphaKeys[i].time) / span : 1f;
                            a = alphaKeys[i].alpha + (alphaKeys[i + 1].alpha - alphaKeys[i].alpha) * t;
                            break;
                        }
            }
            return new Color(c.r, c.g, c.b, a);
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float startDelay;
        public float startLifetime = 1f;
        public float startSpeed = 1f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public float simulationSpeed = 1f;
        public bool emissionEnabled = true;
        public float emissionRate = 10f;
        float startedAt = -1f;
        float pausedAt = -1f;
        bool emitted;

        public struct MinMaxCurve
        {
            public float constant;
            public float constantMin;
            public float constantMax;
            public MinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
            public MinMaxCurve startDelay { get { return ps.startDelay; } set { ps.startDelay = value.constant; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value.constant; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value.constant; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value.constant; } }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value.color; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.emissionRate; } set { ps.emissionRate = value.constant; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0f || pausedAt >= 0f) return false;
                return loop || (Time.time - startedAt) * simulationSpeed < startDelay + duration;
            }
        }

        public bool isPaused { get { return pausedAt >= 0f; } }

        public bool isStopped { get { return !isPlaying && !isPaused; } }

        public bool isEmitting { get { return isPlaying && emissionEnabled; } }

        public float time { get { return startedAt < 0f ? 0f : ((pausedAt >= 0f ? pausedAt : Time.time) - startedAt) * simulationSpeed; } }

        public int particleCount { get { return isPlaying && emitted ? 1 : 0; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            startedAt = Time.time;
            pausedAt = -1f;
            emitted = true;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            startedAt = -1f;
            pausedAt = -1f;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) emitted = false;
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            if (startedAt >= 0f && pausedAt < 0f) pausedAt = Time.time;
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            emitted = false;
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }

        public void Emit(int count) { if (count > 0) emitted = true; }

        public void Simulate(float t) { }

        public bool IsAlive() { return isPlaying; }

        public bool IsAlive(bool withChildren) { return isPlaying; }

        List<ParticleSystem> Children()
        {
            var result = new List<ParticleSystem>();
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
                if (ps != this) result.Add(ps);
            return result;
        }
    }
}
