// Stand-in for UnityEngine animation and effects: Animation, AnimationState, AnimationClip, AnimationCurve, ParticleSystem.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0 }

    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public bool enabled;
        public WrapMode wrapMode;
        internal float startedAt = -1f;
    }

    public class Animation : Behaviour, IEnumerable<AnimationState>
    {
        public AnimationClip clip;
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

        /// <summary>
        /// Unlike Unity, which returns false for a name with no clip, any name gets a state here
        /// and Play returns true; nothing advances, it only marks this state enabled with its start
        /// time and stops the rest.
        /// </summary>
        public bool Play(string animation)
        {
            foreach (var other in states) { other.startedAt = -1f; other.enabled = false; }
            var s = State(animation);
            s.startedAt = Time.time;
            s.enabled = true;
            return true;
        }

        public IEnumerator<AnimationState> GetEnumerator() { return states.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return states.GetEnumerator(); }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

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
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
    }
}
