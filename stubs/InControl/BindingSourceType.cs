// Stand-in for InControl.BindingSourceType (InControl input library): the kind of a binding
// source. None is what an action reports before any binding has given it input.
namespace InControl
{
    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource
    }
}
