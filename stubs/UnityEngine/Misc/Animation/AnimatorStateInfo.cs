// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): a snapshot of an animator layer's
// current state: its name (tested with IsName) and normalized time.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_name;
        private readonly float m_normalizedTime;

        internal AnimatorStateInfo(string a_name, float a_normalizedTime)
        {
            m_name = a_name;
            m_normalizedTime = a_normalizedTime;
        }

        public float normalizedTime { get { return m_normalizedTime; } }

        /// <summary>
        /// True for the state's own name, or for a layer-qualified path ending in it
        /// ("Base Layer.Idle" for "Idle").
        /// </summary>
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(m_name) || name == null)
            {
                return false;
            }
            return name == m_name || name.EndsWith("." + m_name, System.StringComparison.Ordinal);
        }
    }
}
