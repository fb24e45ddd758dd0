// Stand-in for Unity's ParticleSystem (UnityEngine) with the modules src/ touches. Holds only what src/ calls.
// No particles are simulated: the play state and the module values are kept. As in Unity, a module is a small
// struct pointing at its system, so `var main = ps.main; main.startSize = c;` writes into the system.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private enum PlayState
        {
            Stopped,
            Playing,
            Paused
        }

        // Unity's default playOnAwake: a system is playing from the start.
        private PlayState m_State = PlayState.Playing;

        internal float m_Duration = 5f;
        internal MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        internal MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        internal float m_ShapeRadius = 1f;
        internal Vector3 m_ShapeRotation = Vector3.zero;
        internal float m_ShapeArc = 360f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public bool isStopped
        {
            get { return m_State == PlayState.Stopped; }
        }

        /// <summary>
        /// Unity's Play and Pause also act on child particle systems by default; these change only
        /// this system's own state.
        /// </summary>
        public void Play()
        {
            m_State = PlayState.Playing;
        }

        public void Pause()
        {
            m_State = PlayState.Paused;
        }

        public struct MinMaxCurve
        {
            private float m_ConstantMin;
            private float m_ConstantMax;

            internal MinMaxCurve(float constant)
            {
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public float constantMin
            {
                get { return m_ConstantMin; }
                set { m_ConstantMin = value; }
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public float duration
            {
                get { return m_ParticleSystem.m_Duration; }
                // Unity logs an error and does not apply a duration set while the system is
                // playing; this stub stores it in any state, including the initial Playing one.
                set { m_ParticleSystem.m_Duration = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_ParticleSystem.m_StartLifetime; }
                set { m_ParticleSystem.m_StartLifetime = value; }
            }

            public MinMaxCurve startSize
            {
                get { return m_ParticleSystem.m_StartSize; }
                set { m_ParticleSystem.m_StartSize = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public float radius
            {
                get { return m_ParticleSystem.m_ShapeRadius; }
                set { m_ParticleSystem.m_ShapeRadius = value; }
            }

            public Vector3 rotation
            {
                get { return m_ParticleSystem.m_ShapeRotation; }
                set { m_ParticleSystem.m_ShapeRotation = value; }
            }

            public float arc
            {
                get { return m_ParticleSystem.m_ShapeArc; }
                set { m_ParticleSystem.m_ShapeArc = value; }
            }
        }
    }
}
