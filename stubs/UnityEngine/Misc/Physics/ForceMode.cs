// Stand-in for UnityEngine.ForceMode (Unity engine): how a force given to a body is applied.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1
    }
}
