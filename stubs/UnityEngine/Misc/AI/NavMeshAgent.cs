// Stand-in for UnityEngine.AI.NavMeshAgent (Unity engine): an agent that keeps its settings
// (size, offset, avoidance, area mask, stopped flag) and destination as set. There is no nav mesh
// data, so all space counts as walkable: Move shifts the agent's transform by the offset, a
// raycast along the mesh meets no edge, and the agent does not walk to its destination by itself.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_destination;
        private bool m_isStopped;
        private float m_radius = 0.5f;
        private float m_height = 2f;
        private float m_baseOffset;
        private int m_areaMask = NavMesh.AllAreas;
        private int m_avoidancePriority = 50;
        private ObstacleAvoidanceType m_obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        public bool isStopped
        {
            get { return m_isStopped; }
            set { m_isStopped = value; }
        }

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public float baseOffset
        {
            get { return m_baseOffset; }
            set { m_baseOffset = value; }
        }

        public int areaMask
        {
            get { return m_areaMask; }
            set { m_areaMask = value; }
        }

        public int avoidancePriority
        {
            get { return m_avoidancePriority; }
            set { m_avoidancePriority = value; }
        }

        public ObstacleAvoidanceType obstacleAvoidanceType
        {
            get { return m_obstacleAvoidanceType; }
            set { m_obstacleAvoidanceType = value; }
        }

        /// <summary>
        /// Keeps the destination; true, as every point can be reached.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            m_destination = target;
            return true;
        }

        public void Move(Vector3 offset)
        {
            transform.position = transform.position + offset;
        }

        /// <summary>
        /// Traces the straight line from the agent to the target along the nav mesh: it meets no
        /// edge (false), and the hit reports the whole line's length.
        /// </summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            return NavMesh.Raycast(transform.position, targetPosition, out hit, m_areaMask);
        }
    }
}
