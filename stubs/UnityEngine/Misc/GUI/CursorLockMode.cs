// Stand-in for UnityEngine.CursorLockMode (Unity engine): how the cursor is held to the window.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }
}
