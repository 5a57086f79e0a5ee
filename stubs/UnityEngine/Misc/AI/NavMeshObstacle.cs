// Stand-in for UnityEngine.AI.NavMeshObstacle (Unity engine): an obstacle that nav mesh agents
// avoid. There is no nav mesh, so it is only a component the callers switch on and off.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
    }
}
