// Stand-in for InControl.InputDeviceClass (InControl input library): the kind of device, as the
// callers compare it. Unknown is what a device without a class (the null device) reports.
namespace InControl
{
    public enum InputDeviceClass
    {
        Unknown,
        Controller,
        Mouse
    }
}
