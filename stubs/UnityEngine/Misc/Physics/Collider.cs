// Stand-in for UnityEngine.Collider (Unity engine): the base of the collision shapes. It keeps its
// enabled and trigger flags as set; a collider of no known shape is never hit by a ray.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_enabled = true;
        private bool m_isTrigger;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_isTrigger; }
            set { m_isTrigger = value; }
        }

        /// <summary>
        /// Casts the ray against this collider only; true when it is hit within maxDistance.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float distance;
            return m_enabled && CastSphere(ray.origin, ray.direction, 0f, maxDistance, out distance);
        }

        /// <summary>
        /// Sweeps a sphere of the radius along the direction; a radius of zero is a ray. The shape
        /// is what a subclass knows of it: none here.
        /// </summary>
        internal virtual bool CastSphere(Vector3 a_origin, Vector3 a_direction, float a_radius, float a_maxDistance, out float a_distance)
        {
            a_distance = 0f;
            return false;
        }

        /// <summary>
        /// The world-space box around the shape, false for a collider of no known shape.
        /// </summary>
        internal virtual bool GetWorldBounds(out Vector3 a_min, out Vector3 a_max)
        {
            a_min = Vector3.zero;
            a_max = Vector3.zero;
            return false;
        }
    }
}
