// Stand-in for UnityEngine.AI.NavMeshAgent (engine): moves its object in a straight line toward the
// destination at its speed each frame (no navigation mesh), stopping at stoppingDistance.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public int avoidancePriority { get; set; } = 50;
        public bool updateRotation { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool isStopped { get; set; }
        /// <summary>
        /// Always false here, since the straight-line path is set at once; Unity computes paths
        /// asynchronously, so pathPending can be true for a while after SetDestination.
        /// </summary>
        public bool pathPending => false;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => m_HasPath ? m_Destination : transform.position; set => SetDestination(value); }
        public NavMeshPath path
        {
            get
            {
                NavMeshPath p = new NavMeshPath();
                p.corners = m_HasPath ? new[] { transform.position, m_Destination } : new Vector3[0];
                return p;
            }
        }

        /// <summary>
        /// Always succeeds in this stub; Unity's SetDestination returns false when the destination
        /// cannot be requested, such as when the agent is not on a NavMesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        void Update()
        {
            if (!m_HasPath || isStopped) { velocity = Vector3.zero; return; }
            Vector3 pos = transform.position, to = m_Destination - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; return; }
            float step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
            Vector3 dir = to / dist;
            velocity = Time.deltaTime > 0f ? dir * (step / Time.deltaTime) : Vector3.zero;
            if (updatePosition) transform.position = pos + dir * step;
            if (updateRotation && (dir.x != 0f || dir.z != 0f)) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
        }
    }
}
