// Stand-in for UnityEngine.GUILayout (Unity engine): the automatically laid-out immediate-mode GUI.
// Nothing is drawn and no click ever reaches a control, so buttons answer false.
namespace UnityEngine
{
    public class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(string style)
        {
        }

        public static void EndVertical()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption();
        }
    }
}
