// Stand-in for UnityEngine.GUI (Unity engine): the immediate-mode GUI. Nothing is drawn and no
// click ever reaches a control, so buttons answer false; the colour, enabled flag and skin are
// kept as set.
namespace UnityEngine
{
    public class GUI
    {
        private static Color s_color = new Color(1f, 1f, 1f, 1f);
        private static bool s_enabled = true;
        private static GUISkin s_skin;

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static bool enabled
        {
            get { return s_enabled; }
            set { s_enabled = value; }
        }

        public static GUISkin skin
        {
            get
            {
                if (s_skin == null)
                {
                    s_skin = new GUISkin();
                }
                return s_skin;
            }
            set { s_skin = value; }
        }

        public static void Label(Rect position, string text)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
        }
    }
}
