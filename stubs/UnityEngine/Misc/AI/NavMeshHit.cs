// Stand-in for UnityEngine.AI.NavMeshHit (Unity engine): the result of a nav mesh query.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public float distance { get; set; }
    }
}
