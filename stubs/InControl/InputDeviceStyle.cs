// Stand-in for InControl.InputDeviceStyle (InControl input library): the make of a controller.
// Unknown is the one style the callers name; it marks a controller that no profile knows.
namespace InControl
{
    public enum InputDeviceStyle
    {
        Unknown
    }
}
