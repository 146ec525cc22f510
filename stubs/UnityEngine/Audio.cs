// Stand-in for the Unity engine (not rebuilt): audio as data with no sound. An AudioSource plays for its clip's
// length in game time (pitch scales it) unless it loops; the mixer keeps each exposed parameter by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        bool Playing, Paused;
        float StartTime, PausedAt;

        // Played time so far, in clip seconds.
        float Position { get { return ((Paused ? PausedAt : Time.time) - StartTime) * Mathf.Abs(pitch); } }

        public bool isPlaying { get { return Playing && !Paused && isActiveAndEnabled && clip != null && (loop || Position < clip.length); } }

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            Playing = true; Paused = false; StartTime = Time.time;
        }
        public void Stop() { Playing = Paused = false; }
        public void Pause() { if (isPlaying) { Paused = true; PausedAt = Time.time; } }
        public void UnPause() { if (Paused) { Paused = false; StartTime += Time.time - PausedAt; } }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return Values.TryGetValue(name, out value); }
    }
}
