/*
 * Inspector settings for one named clip; AudioManager creates and assigns source at runtime.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    [Range (0f,1f)]
    public float volume;
    [Range (0.1f, 3f)]
    public float pitch;
[HideInInspector]    public AudioSource source;
}
