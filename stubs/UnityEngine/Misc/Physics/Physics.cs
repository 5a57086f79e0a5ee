// Stand-in for UnityEngine.Physics (Unity engine): the scene queries and global settings. There is
// no physics world, so a sweep is tested against the colliders whose shape is known (box
// colliders) on active objects in the layers of the mask; the global settings are kept as set.
namespace UnityEngine
{
    public class Physics
    {
        private static float s_bounceThreshold = 2f;

        public static float bounceThreshold
        {
            get { return s_bounceThreshold; }
            set { s_bounceThreshold = value; }
        }

        /// <summary>
        /// True when a sphere of the radius, swept from origin along direction for at most
        /// maxDistance, touches an enabled collider of a known shape whose layer is in layerMask.
        /// Colliders that the sphere overlaps at its start are not hit, as in the engine.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                if (collider.enabled
                    && collider.gameObject.activeInHierarchy
                    && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.CastSphere(origin, direction, radius, maxDistance, out distance))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
