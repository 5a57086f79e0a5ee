// Stand-in for InControl.Mouse (InControl input library): the mouse buttons that the callers bind.
namespace InControl
{
    public enum Mouse
    {
        LeftButton,
        RightButton,
        MiddleButton
    }
}
