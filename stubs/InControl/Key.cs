// Stand-in for InControl.Key (InControl input library): the keyboard keys that the callers bind.
namespace InControl
{
    public enum Key
    {
        A,
        D,
        E,
        F,
        I,
        J,
        K,
        L,
        Q,
        R,
        S,
        W,
        Space,
        LeftShift,
        LeftControl,
        P,
        Tab
    }
}
