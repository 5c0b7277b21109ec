/*
 * Creates one AudioSource per configured Sound during Awake, copying clip, volume and pitch, so
 * Play can start a Sound found by name.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
   public Sound[] sounds;
    private void Awake()
    {
        foreach(Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
        }
    }

   public void Play(string name){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        s.source.Play();
   }
}
