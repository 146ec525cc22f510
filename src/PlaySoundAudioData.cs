/*
 * Holds one sound's object, audio source, sound list entry, and its play and pause flags.
 */
using UnityEngine;

[System.Serializable]
public class PlaySoundAudioData
{
    public GameObject Obj;
    public AudioSource Source;
    public SoundManager.SoundList SoundRef;
    public bool IsPlaying { get; set; }
    public bool IsPaused { get; set; }
}
