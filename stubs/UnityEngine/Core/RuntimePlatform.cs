// Stand-in for UnityEngine.RuntimePlatform (Unity engine): the values the code names, with the
// engine's numbers.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        PS4 = 25,
        XboxOne = 27,
    }
}
