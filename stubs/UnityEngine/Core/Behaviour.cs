// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled or disabled.
// Changing enabled on a MonoBehaviour sends its OnEnable or OnDisable when its object is active.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                Lifecycle.Refresh(this as MonoBehaviour);
            }
        }

        /// <summary>Enabled, on an object active in the hierarchy.</summary>
        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }
    }
}
