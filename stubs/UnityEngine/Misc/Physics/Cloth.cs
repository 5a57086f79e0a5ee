// Stand-in for UnityEngine.Cloth (Unity engine): a cloth simulation component that keeps its
// enabled flag as set; nothing is simulated.
namespace UnityEngine
{
    public class Cloth : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }
    }
}
