// Stand-in for UnityEngine.Rigidbody (Unity engine): a body that keeps its kinematic flag and
// interpolation as set. There is no physics solver, so forces and torques move nothing.
// ClosestPointOnBounds is answered from the body's colliders.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private bool m_isKinematic;
        private RigidbodyInterpolation m_interpolation = RigidbodyInterpolation.None;

        public bool isKinematic
        {
            get { return m_isKinematic; }
            set { m_isKinematic = value; }
        }

        public RigidbodyInterpolation interpolation
        {
            get { return m_interpolation; }
            set { m_interpolation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
        }

        public void AddTorque(Vector3 torque)
        {
        }

        /// <summary>
        /// The point nearest to the given one on the world box around the enabled colliders that
        /// belong to this body (those on it or below it with no nearer body above them). With no
        /// such collider the body's position is answered.
        /// </summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            bool found = false;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                Vector3 colliderMin;
                Vector3 colliderMax;
                if (!collider.enabled || collider.GetComponentInParent<Rigidbody>() != this || !collider.GetWorldBounds(out colliderMin, out colliderMax))
                {
                    continue;
                }
                if (!found)
                {
                    min = colliderMin;
                    max = colliderMax;
                    found = true;
                    continue;
                }
                min = new Vector3(System.Math.Min(min.x, colliderMin.x), System.Math.Min(min.y, colliderMin.y), System.Math.Min(min.z, colliderMin.z));
                max = new Vector3(System.Math.Max(max.x, colliderMax.x), System.Math.Max(max.y, colliderMax.y), System.Math.Max(max.z, colliderMax.z));
            }

            if (!found)
            {
                return transform.position;
            }
            return new Vector3(Clamp(position.x, min.x, max.x), Clamp(position.y, min.y, max.y), Clamp(position.z, min.z, max.z));
        }

        private static float Clamp(float a_value, float a_min, float a_max)
        {
            return a_value < a_min ? a_min : (a_value > a_max ? a_max : a_value);
        }
    }
}
