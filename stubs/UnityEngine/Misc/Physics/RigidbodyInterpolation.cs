// Stand-in for UnityEngine.RigidbodyInterpolation (Unity engine): how a body's drawn pose is
// smoothed between physics steps.
namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1
    }
}
