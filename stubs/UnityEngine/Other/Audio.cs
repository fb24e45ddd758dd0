// Stand-in for Unity's audio components (UnityEngine: AudioSource, AudioClip, AudioListener). Holds only what
// src/ calls. Nothing is heard: a source keeps its clip, volume, loop flag and mixer group.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float m_Length;

        /// <summary>Seconds; a blank clip is empty (0), as a clip with no samples is in Unity.</summary>
        public float length
        {
            get { return m_Length; }
            internal set { m_Length = value; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Nothing is heard, so playing, pausing and stopping change nothing that can be read back.
        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        public void UnPause()
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = value; }
        }
    }
}
