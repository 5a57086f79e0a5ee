// Stand-in for UnityEngine.Cursor (Unity engine): the mouse cursor's visibility and lock state,
// kept as set. There is no window to show it in.
namespace UnityEngine
{
    public class Cursor
    {
        private static bool s_visible = true;
        private static CursorLockMode s_lockState = CursorLockMode.None;

        public static bool visible
        {
            get { return s_visible; }
            set { s_visible = value; }
        }

        public static CursorLockMode lockState
        {
            get { return s_lockState; }
            set { s_lockState = value; }
        }
    }
}
