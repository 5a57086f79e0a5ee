// Stand-in for UnityEngine.BoxCollider (Unity engine): a box of the given size about the given
// centre in its transform's space. Rays and sphere sweeps are tested against that box for real.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private const int k_maxSweepSteps = 256;
        private const float k_contactDistance = 0.0001f;

        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        /// <summary>
        /// A ray is tested against the box's slabs in local space (an affine map keeps the
        /// distance parameter of a unit world direction). A sphere is marched along the direction
        /// by its clearance to the box, which never steps past the surface. As in the engine, a
        /// cast that starts inside (or touching) the box does not hit it.
        /// </summary>
        internal override bool CastSphere(Vector3 a_origin, Vector3 a_direction, float a_radius, float a_maxDistance, out float a_distance)
        {
            a_distance = 0f;
            Vector3 direction = a_direction.normalized;
            if (direction == Vector3.zero)
            {
                return false;
            }

            if (a_radius <= 0f)
            {
                return CastRay(a_origin, direction, a_maxDistance, out a_distance);
            }

            float travelled = 0f;
            if (DistanceTo(a_origin) <= a_radius)
            {
                return false;
            }

            for (int i = 0; i < k_maxSweepSteps && travelled <= a_maxDistance; i++)
            {
                float clearance = DistanceTo(a_origin + direction * travelled) - a_radius;
                if (clearance < k_contactDistance)
                {
                    a_distance = travelled;
                    return true;
                }
                travelled += clearance;
            }
            return false;
        }

        internal override bool GetWorldBounds(out Vector3 a_min, out Vector3 a_max)
        {
            Vector3 min;
            Vector3 max;
            GetLocalBox(out min, out max);
            a_min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            a_max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 local = new Vector3((corner & 1) == 0 ? min.x : max.x, (corner & 2) == 0 ? min.y : max.y, (corner & 4) == 0 ? min.z : max.z);
                Vector3 world = transform.TransformPoint(local);
                a_min = new Vector3(System.Math.Min(a_min.x, world.x), System.Math.Min(a_min.y, world.y), System.Math.Min(a_min.z, world.z));
                a_max = new Vector3(System.Math.Max(a_max.x, world.x), System.Math.Max(a_max.y, world.y), System.Math.Max(a_max.z, world.z));
            }
            return true;
        }

        private bool CastRay(Vector3 a_origin, Vector3 a_direction, float a_maxDistance, out float a_distance)
        {
            a_distance = 0f;
            Vector3 min;
            Vector3 max;
            GetLocalBox(out min, out max);

            Vector3 origin = transform.InverseTransformPoint(a_origin);
            Vector3 direction = transform.InverseTransformPoint(a_origin + a_direction) - origin;

            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            if (!Slab(origin.x, direction.x, min.x, max.x, ref enter, ref exit)
                || !Slab(origin.y, direction.y, min.y, max.y, ref enter, ref exit)
                || !Slab(origin.z, direction.z, min.z, max.z, ref enter, ref exit))
            {
                return false;
            }

            // Entering behind the origin means the origin is inside (or the box is behind).
            if (enter < 0f || enter > exit || enter > a_maxDistance)
            {
                return false;
            }
            a_distance = enter;
            return true;
        }

        private static bool Slab(float a_origin, float a_direction, float a_min, float a_max, ref float a_enter, ref float a_exit)
        {
            if (a_direction == 0f)
            {
                return a_origin >= a_min && a_origin <= a_max;
            }
            float t0 = (a_min - a_origin) / a_direction;
            float t1 = (a_max - a_origin) / a_direction;
            if (t0 > t1)
            {
                float swap = t0;
                t0 = t1;
                t1 = swap;
            }
            a_enter = System.Math.Max(a_enter, t0);
            a_exit = System.Math.Min(a_exit, t1);
            return a_enter <= a_exit;
        }

        /// <summary>
        /// World distance from the point to the box: the nearest point is found in local space
        /// and measured in world space.
        /// </summary>
        private float DistanceTo(Vector3 a_point)
        {
            Vector3 min;
            Vector3 max;
            GetLocalBox(out min, out max);
            Vector3 local = transform.InverseTransformPoint(a_point);
            Vector3 nearest = new Vector3(Clamp(local.x, min.x, max.x), Clamp(local.y, min.y, max.y), Clamp(local.z, min.z, max.z));
            return (a_point - transform.TransformPoint(nearest)).magnitude;
        }

        private void GetLocalBox(out Vector3 a_min, out Vector3 a_max)
        {
            Vector3 half = new Vector3(System.Math.Abs(m_size.x), System.Math.Abs(m_size.y), System.Math.Abs(m_size.z)) * 0.5f;
            a_min = m_center - half;
            a_max = m_center + half;
        }

        private static float Clamp(float a_value, float a_min, float a_max)
        {
            return a_value < a_min ? a_min : (a_value > a_max ? a_max : a_value);
        }
    }
}
