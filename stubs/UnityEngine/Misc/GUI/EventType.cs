// Stand-in for UnityEngine.EventType (Unity engine): the kinds of GUI event that the code names, with
// the engine's values (keyDown is its older spelling of KeyDown).
namespace UnityEngine
{
    public enum EventType
    {
        Ignore = 11,
        keyDown = 4
    }
}
