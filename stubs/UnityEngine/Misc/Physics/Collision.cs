// Stand-in for UnityEngine.Collision (Unity engine): what a contact between two bodies reports to
// OnCollisionEnter. There is no physics solver, so none is reported by the engine stand-in; the
// type is what the receivers are written against.
namespace UnityEngine
{
    public class Collision
    {
        private GameObject m_gameObject;
        private Vector3 m_relativeVelocity;
        private ContactPoint[] m_contacts = new ContactPoint[0];

        public GameObject gameObject { get { return m_gameObject; } }

        public Vector3 relativeVelocity { get { return m_relativeVelocity; } }

        public ContactPoint[] contacts { get { return m_contacts; } }
    }
}
