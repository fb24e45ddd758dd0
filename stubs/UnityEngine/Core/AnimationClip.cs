// Stand-in for UnityEngine (Unity engine): Motion, AnimationClip and the legacy Animation
// component. Holds only what src/ calls. Clips hold a name, a length and a frame rate; nothing is
// sampled.
namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        internal float m_Length;

        public AnimationClip()
        {
        }

        /// <summary>Stand-in: a blank clip of the given name and length in seconds.</summary>
        internal AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        /// <summary>Seconds one play of the clip takes.</summary>
        public float length
        {
            get { return m_Length; }
        }

        public float frameRate { get; set; } = 60f;
    }

    /// <summary>The legacy animation component: it has no clips here, so it plays nothing.</summary>
    public sealed class Animation : Behaviour
    {
        /// <summary>Plays the default clip; there is none, so false (as Unity answers without one).</summary>
        public bool Play()
        {
            return false;
        }

        public void Stop()
        {
        }
    }
}
