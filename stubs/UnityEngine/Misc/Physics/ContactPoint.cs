// Stand-in for UnityEngine.ContactPoint (Unity engine): one point of contact of a collision.
namespace UnityEngine
{
    public struct ContactPoint
    {
        private Vector3 m_point;

        public Vector3 point { get { return m_point; } }
    }
}
