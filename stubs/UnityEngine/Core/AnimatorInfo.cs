// Stand-in for UnityEngine (Unity engine): AnimatorStateInfo and AnimatorClipInfo. Holds only
// what src/ calls.
namespace UnityEngine
{
    /// <summary>A snapshot of an Animator's state: its name, length and play position.</summary>
    public struct AnimatorStateInfo
    {
        private string m_Name;
        private int m_ShortNameHash;
        private int m_FullPathHash;
        private float m_Length;
        private float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            m_Name = name ?? "";
            m_ShortNameHash = Animator.StringToHash(m_Name);
            m_FullPathHash = Animator.StringToHash(Animator.BaseLayerName + "." + m_Name);
            m_Length = length;
            m_NormalizedTime = normalizedTime;
        }

        /// <summary>True for the state's name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            if (m_Name == null || name == null)
            {
                return false;
            }
            return name == m_Name || name == Animator.BaseLayerName + "." + m_Name;
        }

        /// <summary>Seconds one play of the state takes.</summary>
        public float length
        {
            get { return m_Length; }
        }

        /// <summary>Plays so far: the integer part counts loops, the fraction is the progress.</summary>
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public int shortNameHash
        {
            get { return m_ShortNameHash; }
        }

    }

    public struct AnimatorClipInfo
    {
        private AnimationClip m_Clip;
        private float m_Weight;

        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            m_Clip = clip;
            m_Weight = weight;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }

        public float weight
        {
            get { return m_Weight; }
        }
    }
}
