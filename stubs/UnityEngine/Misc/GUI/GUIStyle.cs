// Stand-in for UnityEngine.GUIStyle (Unity engine): how a GUI control looks. It keeps its
// alignment, word wrapping and normal-state look as set; a copy takes them from the original.
namespace UnityEngine
{
    public class GUIStyle
    {
        private TextAnchor m_alignment = TextAnchor.UpperLeft;
        private bool m_wordWrap;
        private readonly GUIStyleState m_normal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            m_alignment = other.m_alignment;
            m_wordWrap = other.m_wordWrap;
            m_normal.background = other.m_normal.background;
        }

        public TextAnchor alignment
        {
            get { return m_alignment; }
            set { m_alignment = value; }
        }

        public bool wordWrap
        {
            get { return m_wordWrap; }
            set { m_wordWrap = value; }
        }

        public GUIStyleState normal
        {
            get { return m_normal; }
        }
    }
}
