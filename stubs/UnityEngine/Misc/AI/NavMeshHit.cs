// Stand-in for UnityEngine.AI.NavMeshHit (Unity engine): the result of a nav mesh query.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
    }
}
