// The game's music source: an AudioSource whose volume fades in and out (and crossfades to a new clip) over the game clock.
using UnityEngine;

/// <summary>
/// Moves one AudioSource's volume toward a target at a constant rate each Update. A clip change
/// while playing is done as a half-length fade to silence, a stop, and then a normal fade-in of the
/// queued clip.
/// </summary>
public class FadingAudioSource : MonoBehaviour
{
    public AudioSource audioSource;
    public float fadeTime = 1f;
    public bool loop = true;

    private enum FadeState { Idle, FadingIn, FadingOut }

    /// <summary>
    /// Update leaves the volume alone while Idle; a FadingOut that ends at volume 0 is the only
    /// finish that stops playback.
    /// </summary>
    private FadeState fadeState = FadeState.Idle;
    private float targetVolume = 1f;
    private float fadeSpeed;
    private AudioClip nextClip;
    private float nextVolume;
    private bool switchClipAfterFadeOut;

    public AudioClip Clip
    {
        get { return Source.clip; }
        set { Source.clip = value; }
    }

    /// <summary>
    /// Resolves the source lazily: the inspector field, else a component on this GameObject, else a
    /// newly added one, so callers never get null.
    /// </summary>
    private AudioSource Source
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
                if (audioSource == null)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                }
            }
            return audioSource;
        }
    }

    public void Play(float volume = 1f)
    {
        switchClipAfterFadeOut = false;
        Source.loop = loop;
        // Starting from 0 makes every Play a fade-in; with fadeTime 1 and volume 0.8 the ramp runs
        // at 0.8 per second.
        Source.volume = 0f;
        Source.Play();
        StartFade(FadeState.FadingIn, volume, fadeTime);
    }

    public void Fade(AudioClip clip, float volume)
    {
        if (clip == null)
        {
            FadeOut(fadeTime);
            return;
        }
        if (Source.isPlaying && Source.clip == clip)
        {
            switchClipAfterFadeOut = false;
            // When the same clip is already playing only the volume is retargeted, and a lower
            // target is tagged FadingOut; FinishFade will not stop it unless the target is 0.
            StartFade(volume >= Source.volume ? FadeState.FadingIn : FadeState.FadingOut, volume, fadeTime);
            return;
        }
        if (!Source.isPlaying)
        {
            Source.clip = clip;
            Play(volume);
            return;
        }
        nextClip = clip;
        nextVolume = volume;
        switchClipAfterFadeOut = true;
        // The fade-out takes half of fadeTime, then FinishFade swaps in nextClip and Play fades it
        // in over the full fadeTime: 0.5 s down, then 1 s up.
        StartFade(FadeState.FadingOut, 0f, fadeTime / 2f);
    }

    public void FadeOut(float time)
    {
        switchClipAfterFadeOut = false;
        if (!Source.isPlaying)
        {
            fadeState = FadeState.Idle;
            return;
        }
        StartFade(FadeState.FadingOut, 0f, time);
    }

    public void Stop()
    {
        switchClipAfterFadeOut = false;
        fadeState = FadeState.Idle;
        Source.Stop();
    }

    private void StartFade(FadeState state, float volume, float time)
    {
        targetVolume = Mathf.Clamp01(volume);
        // Speed comes from the remaining distance, so the fade lasts the given time from wherever
        // the volume is now: 0.4 to 1 over 1 s runs at 0.6 per second.
        float distance = Mathf.Abs(targetVolume - Source.volume);
        // Zero time or zero distance finishes at once, including the stop and clip swap of a
        // fade-out to 0.
        if (time <= 0f || distance <= 0f)
        {
            Source.volume = targetVolume;
            fadeState = state;
            FinishFade();
            return;
        }
        fadeSpeed = distance / time;
        fadeState = state;
    }

    private void Update()
    {
        if (fadeState == FadeState.Idle)
        {
            return;
        }
        // Time.deltaTime is scaled game time, so fades pause while timeScale is 0.
        Source.volume = Mathf.MoveTowards(Source.volume, targetVolume, fadeSpeed * Time.deltaTime);
        if (Mathf.Approximately(Source.volume, targetVolume))
        {
            Source.volume = targetVolume;
            FinishFade();
        }
    }

    private void FinishFade()
    {
        FadeState finished = fadeState;
        // Idle is set before the Stop and Play below, so the fade that Play starts is not
        // overwritten afterwards.
        fadeState = FadeState.Idle;
        if (finished != FadeState.FadingOut || targetVolume > 0f)
        {
            return;
        }
        Source.Stop();
        if (switchClipAfterFadeOut)
        {
            switchClipAfterFadeOut = false;
            Source.clip = nextClip;
            Play(nextVolume);
        }
    }
}
