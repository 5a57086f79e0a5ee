// Stand-in for UnityEngine.YieldInstruction (Unity engine): the base of what a coroutine may yield
// to wait (WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation, ...).
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
