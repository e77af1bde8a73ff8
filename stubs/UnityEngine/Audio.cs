// Stand-in for UnityEngine audio: AudioSource, AudioClip, AudioListener (nothing is heard; what is played is kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public readonly List<AudioClip> playedClips = new List<AudioClip>();
        float startedAt = -1f;
        float pausedAt = -1f;

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0f || pausedAt >= 0f) return false;
                if (loop || clip == null) return true;
                return Time.time - startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch));
            }
        }

        public void Play()
        {
            startedAt = Time.time;
            pausedAt = -1f;
            if (clip != null) playedClips.Add(clip);
        }

        public void Stop() { startedAt = -1f; pausedAt = -1f; }

        /// <summary>
        /// volumeScale is ignored in this stub; in Unity it scales the volume of the one-shot clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) playedClips.Add(clip);
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
