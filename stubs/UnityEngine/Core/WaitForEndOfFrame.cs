// Stand-in for UnityEngine.WaitForEndOfFrame (Unity engine): a coroutine that yields it resumes at
// the end of the same frame, after LateUpdate.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
