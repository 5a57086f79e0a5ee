/*
 * A rectangular, one-sided plane that pushes camera positions and bounds back onto itself. A point
 * that lies behind the plane along its forward axis and inside its rectangle, sized by localScale,
 * is moved straight along forward onto the plane. Points in front of the plane or outside the
 * rectangle are left alone. The plane registers itself with the player camera while enabled.
 */
using UnityEngine;


namespace Fentera.Cameras
{
    public class CameraBoundingBoxRestrictionPlane : MonoBehaviour
    {
        /// <summary>
        /// Only the centre moves; the extents stay unchanged.
        /// </summary>
        public void Constrain(ref Bounds a_bounds)
        {
            Vector3 center = a_bounds.center;
            Constrain(ref center);
            a_bounds.center = center;
        }

        public void Constrain(ref Vector3 a_position)
        {
            Transform t = transform;

            Vector3 forward = t.forward;
            Vector3 origin = t.position;
            Vector3 targetWorldSpace = forward;

            // Zero or positive when the point is on or behind the plane, measured along forward.
            float signedDist = Vector3.Dot(origin - a_position, forward);
            
            if (signedDist < 0) return;

            float signedDirection = Vector3.Dot(targetWorldSpace, forward);

            if (signedDirection.Equals(0)) return; // Parallel

            // With a unit forward, signedDirection is 1, so the point moves by exactly signedDist.
            float t2 = signedDist / signedDirection;
            
            Vector3 intersectionRelative = targetWorldSpace * t2;
            Vector3 intersectionWorldSpace = a_position + intersectionRelative;

            Vector3 intersectionLocal = t.InverseTransformPoint(intersectionWorldSpace);
            // Scales the local coordinates back to world-sized units so they can be compared with
            // half the scale.
            intersectionLocal.Scale(new Vector3(t.localScale.x, t.localScale.y, t.localScale.z));

            // For a plane at the origin facing +Z with scale (4,2,1), no parent, and the point
            // (1,0,-3): the intersection is (1,0,0), and |1| is at most 2, so the point moves
            // there.
            if (Mathf.Abs(intersectionLocal.x) > (t.localScale.x / 2) || Mathf.Abs(intersectionLocal.y) > (t.localScale.y / 2))
            {
                return;
            }

            a_position = intersectionWorldSpace;
        }

		private void OnEnable()
        {
            if (PlayerCamera.Instance)
            {
                PlayerCamera.Instance.Add(this);
            }
        }

		private void OnDisable()
        {
            if (PlayerCamera.Instance)
            {
                PlayerCamera.Instance.Remove(this);
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.matrix = Matrix4x4.identity;

            Gizmos.color = new Color(0.8f, 1f, 0f, 1f);
            Gizmos.DrawRay(transform.position, transform.forward * 5f);

            Vector3 topLeft = transform.position + transform.up * transform.localScale.y * 0.5f + transform.right * transform.localScale.x * 0.5f;
            Vector3 topRight = transform.position + transform.up * transform.localScale.y * 0.5f - transform.right * transform.localScale.x * 0.5f;
            Vector3 bottomLeft = transform.position - transform.up * transform.localScale.y * 0.5f + transform.right * transform.localScale.x * 0.5f;
            Vector3 bottomRight = transform.position - transform.up * transform.localScale.y * 0.5f - transform.right * transform.localScale.x * 0.5f;

            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            Gizmos.DrawLine(bottomRight, bottomLeft);
            Gizmos.DrawLine(bottomLeft, topLeft);

            Gizmos.color = new Color(0.8f, 1f, 0f, 0.2f);
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.localRotation, transform.localScale);

            // A unit cube flattened in z, drawn in the plane's scaled space, fills the rectangle.
            Gizmos.DrawCube(Vector3.zero, new Vector3(1f, 1f, 0.01f));
        }
    }
}
