// Stand-in for UnityEngine.KeyCode (Unity engine): the keys that the code names, with the engine's
// values (the character keys between Space and Delete have their ASCII values, as in the engine).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Delete = 127,
        KeypadPlus = 270,
        Mouse0 = 323
    }
}
