// Stand-in for InControl.InputControlType (InControl input library): the controls of a device
// that the callers bind, plus the right stick button that InputDevice.RightStickButton reads.
namespace InControl
{
    public enum InputControlType
    {
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        RightStickUp,
        RightStickDown,
        RightStickLeft,
        RightStickRight,
        RightStickButton,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        Action1,
        Action2,
        Action3,
        Action4,
        Command
    }
}
