// Stand-in for UnityEngine.SendMessageOptions (Unity engine). The default value (0) requires a
// receiver, as the engine's RequireReceiver does.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        DontRequireReceiver = 1,
    }
}
