// Stand-in for UnityEngine.CursorLockMode (Unity engine): how the cursor is held to the window.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Confined = 2
    }
}
