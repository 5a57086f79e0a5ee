// Stand-in for UnityEngine.ForceMode (Unity engine): how a force given to a body is applied.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }
}
