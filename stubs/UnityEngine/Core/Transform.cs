// Stand-in for UnityEngine.Transform (Unity engine): the position, rotation and scale of a
// GameObject, kept relative to its parent (local) and worked out in the world through the parents'
// matrices, as the engine does; its children in order (foreach walks them). Reparenting can keep
// the world placement, moves the object into its new parent's scene and sends the messages of any
// change of activity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        internal Transform ParentRaw
        {
            get { return m_parent; }
        }

        #region Hierarchy

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// Moves this object under the parent (or to the root of its scene with null), keeping its
        /// world position, rotation and scale when worldPositionStays, else its local ones.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent))
            {
                return;
            }
            if (!ReferenceEquals(parent, null) && parent.IsInHierarchyOf(this))
            {
                Debug.LogError("Cannot make '" + name + "' a child of itself or of one of its children.");
                return;
            }

            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            int sceneHandle = gameObject.Root.m_sceneHandle;

            SetParentRaw(parent);
            if (ReferenceEquals(parent, null))
            {
                gameObject.m_sceneHandle = sceneHandle;
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = ReferenceEquals(parent, null) ? Vector3.one : parent.lossyScale;
                m_localScale = new Vector3(
                    Divide(worldScale.x, parentScale.x),
                    Divide(worldScale.y, parentScale.y),
                    Divide(worldScale.z, parentScale.z));
            }

            Lifecycle.Refresh(gameObject);
        }

        /// <summary>Links this object under the parent (last child), without placement or messages.</summary>
        internal void SetParentRaw(Transform a_parent)
        {
            DetachFromParent();
            m_parent = a_parent;
            if (!ReferenceEquals(a_parent, null))
            {
                a_parent.m_children.Add(this);
            }
        }

        internal void DetachFromParent()
        {
            if (!ReferenceEquals(m_parent, null))
            {
                m_parent.m_children.Remove(this);
                m_parent = null;
            }
        }

        /// <summary>This transform is a_ancestor or lies under it.</summary>
        private bool IsInHierarchyOf(Transform a_ancestor)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, a_ancestor))
                {
                    return true;
                }
            }
            return false;
        }

        private static float Divide(float a_value, float a_by)
        {
            return a_by == 0f ? a_value : a_value / a_by;
        }

        #endregion

        #region Local placement

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
        }

        #endregion

        #region World placement

        public Vector3 position
        {
            get
            {
                return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition);
            }
            set
            {
                m_localPosition = m_parent == null ? value : m_parent.localToWorldMatrix.inverse.MultiplyPoint3x4(value);
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// The world scale, as the engine approximates it: the scale left on each axis once the
        /// world rotation is taken out of the world matrix.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (m_parent == null)
                {
                    return m_localScale;
                }
                Matrix4x4 matrix = localToWorldMatrix;
                Quaternion inverseRotation = Quaternion.Inverse(rotation);
                return new Vector3(
                    (inverseRotation * matrix.MultiplyVector(Vector3.right)).x,
                    (inverseRotation * matrix.MultiplyVector(Vector3.up)).y,
                    (inverseRotation * matrix.MultiplyVector(Vector3.forward)).z);
            }
        }

        /// <summary>From this object's space to the world: the parents' matrices times this one's.</summary>
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : Multiply(m_parent.localToWorldMatrix, local);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return localToWorldMatrix.inverse.MultiplyPoint3x4(position);
        }

        /// <summary>Turns a direction from this object's space to the world (rotation only).</summary>
        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        /// <summary>Moves along the object's own axes (rotation only, not scale).</summary>
        public void Translate(Vector3 translation)
        {
            position = position + TransformDirection(translation);
        }

        /// <summary>Turns the object about its own axes by the Euler angles.</summary>
        public void Rotate(Vector3 eulers)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulers);
        }

        /// <summary>Turns the object so that its forward axis points at the position, its up toward worldUp.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > Vector3.kEpsilon * Vector3.kEpsilon)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        private static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r;
            r.m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20 + a.m03 * b.m30;
            r.m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21 + a.m03 * b.m31;
            r.m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22 + a.m03 * b.m32;
            r.m03 = a.m00 * b.m03 + a.m01 * b.m13 + a.m02 * b.m23 + a.m03 * b.m33;
            r.m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20 + a.m13 * b.m30;
            r.m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21 + a.m13 * b.m31;
            r.m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22 + a.m13 * b.m32;
            r.m13 = a.m10 * b.m03 + a.m11 * b.m13 + a.m12 * b.m23 + a.m13 * b.m33;
            r.m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20 + a.m23 * b.m30;
            r.m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21 + a.m23 * b.m31;
            r.m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22 + a.m23 * b.m32;
            r.m23 = a.m20 * b.m03 + a.m21 * b.m13 + a.m22 * b.m23 + a.m23 * b.m33;
            r.m30 = a.m30 * b.m00 + a.m31 * b.m10 + a.m32 * b.m20 + a.m33 * b.m30;
            r.m31 = a.m30 * b.m01 + a.m31 * b.m11 + a.m32 * b.m21 + a.m33 * b.m31;
            r.m32 = a.m30 * b.m02 + a.m31 * b.m12 + a.m32 * b.m22 + a.m33 * b.m32;
            r.m33 = a.m30 * b.m03 + a.m31 * b.m13 + a.m32 * b.m23 + a.m33 * b.m33;
            return r;
        }

        #endregion
    }
}
