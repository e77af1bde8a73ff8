/*
 * Pairs an audio clip with a playback volume that defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundAsset
{
    public AudioClip clip;
    public float volume = 1;
}
