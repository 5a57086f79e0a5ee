// Stand-in for UnityEngine.ThreadPriority (Unity engine): the background loading priority; kept on
// Application, as loading here is not threaded.
namespace UnityEngine
{
    public enum ThreadPriority
    {
        High = 4,
    }
}
