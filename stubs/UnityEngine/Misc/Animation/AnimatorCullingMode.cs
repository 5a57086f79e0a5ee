// Stand-in for UnityEngine.AnimatorCullingMode (Unity engine): what an animator still does while
// it is not seen.
namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1
    }
}
