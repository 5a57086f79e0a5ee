// Stand-in for UnityEngine.GUIStyleState (Unity engine): the look of a GUI style in one state,
// keeping its background texture as set.
namespace UnityEngine
{
    public class GUIStyleState
    {
        private Texture2D m_background;

        public Texture2D background
        {
            get { return m_background; }
            set { m_background = value; }
        }
    }
}
