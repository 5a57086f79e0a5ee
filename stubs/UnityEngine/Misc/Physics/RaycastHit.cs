// Stand-in for UnityEngine.RaycastHit (Unity engine): the out-parameter of a ray or sphere cast.
// The callers only test whether something was hit, so it carries nothing further.
namespace UnityEngine
{
    public struct RaycastHit
    {
    }
}
