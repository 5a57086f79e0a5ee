// Stand-in for UnityEngine.ReflectionProbe (Unity engine): a reflection probe component, found
// and removed by the callers; it captures nothing.
namespace UnityEngine
{
    public sealed class ReflectionProbe : Behaviour
    {
    }
}
