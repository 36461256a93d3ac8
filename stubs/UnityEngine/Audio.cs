// Stand-in for Unity's sound device: nothing is played; a clip that would be heard prints one
// line naming it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        bool heard;

        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool ignoreListenerVolume;

        bool Audible(float volumeScale) => enabled && gameObject.activeInHierarchy && !mute && volume * volumeScale > 0
            && (ignoreListenerVolume || AudioListener.volume > 0);

        /// <summary>Plays the clip; it is printed at the end of the frame once it can be heard.</summary>
        public void Play()
        {
            heard = false;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip && Audible(volumeScale)) Console.WriteLine("sound: " + clip.name);
        }

        /// <summary>A playing clip prints again each time it comes back from silence.</summary>
        internal static void FrameEnd()
        {
            playing.RemoveAll(source => !source);
            foreach (AudioSource source in playing)
            {
                bool audible = source.clip && source.Audible(1f);
                if (audible && !source.heard) Console.WriteLine("sound: " + source.clip.name + (source.loop ? " (looping)" : ""));
                source.heard = audible;
            }
        }
    }
}
