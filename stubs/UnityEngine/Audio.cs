// Part of the Unity engine stand-in: AudioSource, AudioClip and AudioMixer that keep what they were told (no sound).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        /// <summary>True once Play was called with a clip (clips have no length here).</summary>
        [field: NonSerialized] public bool isPlaying { get; private set; }

        /// <summary>Stand-in member: every clip passed to PlayOneShot, in order.</summary>
        [field: NonSerialized] public List<AudioClip> oneShots { get; } = new List<AudioClip>();

        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
