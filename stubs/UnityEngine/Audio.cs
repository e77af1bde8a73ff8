// Stand-in for UnityEngine audio: AudioSource, AudioClip, AudioListener (nothing is heard; what is played is kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
        public int frequency = 44100;
        public int channels = 2;

        public int samples { get { return (int)(length * frequency); } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var c = new AudioClip();
            c.name = name;
            c.channels = channels;
            c.frequency = frequency <= 0 ? 44100 : frequency;
            c.length = lengthSamples / (float)c.frequency;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public int priority = 128;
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

        public float time
        {
            get
            {
                if (startedAt < 0f) return 0f;
                float t = (pausedAt >= 0f ? pausedAt : Time.time) - startedAt;
                if (clip != null && clip.length > 0f && loop) t %= clip.length;
                return t;
            }
            set { startedAt = (pausedAt >= 0f ? pausedAt : Time.time) - value; }
        }

        public void Play()
        {
            startedAt = Time.time;
            pausedAt = -1f;
            if (clip != null) playedClips.Add(clip);
        }

        public void Play(ulong delay) { Play(); }

        public void PlayDelayed(float delay) { Play(); startedAt += delay; }

        public void Stop() { startedAt = -1f; pausedAt = -1f; }

        public void Pause() { if (startedAt >= 0f && pausedAt < 0f) pausedAt = Time.time; }

        public void UnPause()
        {
            if (pausedAt < 0f) return;
            startedAt += Time.time - pausedAt;
            pausedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) playedClips.Add(clip);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
