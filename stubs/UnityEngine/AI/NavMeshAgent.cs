// Stand-in for Unity's NavMeshAgent (UnityEngine.AI). Holds only what src/ calls. There is no mesh to path on: an
// enabled agent on an active object that sits on a built NavMeshSurface of its agent type moves its transform
// straight (in x and y) toward its destination at its speed, once per frame of StandIn.Engine, until it arrives
// or isStopped is set.

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        private float m_Speed = 3.5f;
        private Vector3 m_Destination;
        private bool m_HasDestination;
        private Vector3 m_Velocity;
        private int m_AvoidancePriority = 50;
        private int m_AreaMask = -1;
        private bool m_UpdateRotation = true;
        private bool m_UpdateUpAxis = true;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public int areaMask
        {
            get { return m_AreaMask; }
            set { m_AreaMask = value; }
        }

        public int agentTypeID { get; set; }

        public bool isStopped { get; set; }

        public bool updateRotation
        {
            get { return m_UpdateRotation; }
            set { m_UpdateRotation = value; }
        }

        public bool updateUpAxis
        {
            get { return m_UpdateUpAxis; }
            set { m_UpdateUpAxis = value; }
        }

        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }

        public int avoidancePriority
        {
            get { return m_AvoidancePriority; }
            set { m_AvoidancePriority = value; }
        }

        /// <summary>The surface the agent stands on: a built surface of its agent type, or null when there is none.</summary>
        public Object navMeshOwner
        {
            get { return isActiveAndEnabled ? NavMeshSurface.FindFor(agentTypeID) : null; }
        }

        /// <summary>The velocity of the last frame's move; setting it only changes what is read back until the next frame.</summary>
        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (navMeshOwner == null)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasDestination = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_HasDestination = false;
            m_Velocity = Vector3.zero;
            return NavMeshSurface.FindFor(agentTypeID) != null;
        }

        /// <summary>
        /// Samples the straight path maxDistance ahead (or its end, if nearer). True when the path ends first.
        /// </summary>
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            hit = new NavMeshHit();
            Vector3 from = transform.position;
            if (!m_HasDestination)
            {
                hit.m_Position = from;
                hit.m_Hit = true;
                return true;
            }
            Vector3 to = new Vector3(m_Destination.x, m_Destination.y, from.z);
            float remaining = Vector3.Distance(from, to);
            if (remaining <= maxDistance)
            {
                hit.m_Position = to;
                hit.m_Distance = remaining;
                hit.m_Hit = true;
                return true;
            }
            hit.m_Position = from + (to - from).normalized * maxDistance;
            hit.m_Distance = maxDistance;
            return false;
        }

        // Called by StandIn.Engine each frame while the agent is enabled on an active object.
        internal override void StandInDisable()
        {
            m_Velocity = Vector3.zero;
        }

        internal override void StandInFrame(float deltaTime)
        {
            if (!m_HasDestination || isStopped || NavMeshSurface.FindFor(agentTypeID) == null)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Vector3 from = transform.position;
            Vector3 to = new Vector3(m_Destination.x, m_Destination.y, from.z);
            Vector3 delta = to - from;
            float distance = delta.magnitude;
            float step = m_Speed * deltaTime;
            if (distance <= step || distance < 1e-5f)
            {
                transform.position = to;
                m_HasDestination = false;
                m_Velocity = deltaTime > 0f ? delta / deltaTime : Vector3.zero;
                return;
            }
            Vector3 direction = delta / distance;
            transform.position = from + direction * step;
            m_Velocity = direction * m_Speed;
        }
    }
}
