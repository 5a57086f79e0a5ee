// Stand-in for UnityEngine.ConfigurableJoint (Unity engine): a physics joint component. The callers
// only reach its transform; there is no physics solver to drive it.
namespace UnityEngine
{
    public class ConfigurableJoint : Component
    {
    }
}
