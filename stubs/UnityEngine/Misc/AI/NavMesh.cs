// Stand-in for UnityEngine.AI.NavMesh (Unity engine): queries on the navigation mesh. There is no
// nav mesh data, so all space counts as walkable: a line along it meets no edge and a point
// sampled is on it.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// False (the line is not blocked); the hit gives the length of the line traced.
        /// </summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit();
            hit.distance = Vector3.Distance(sourcePosition, targetPosition);
            return false;
        }

        /// <summary>
        /// True: the given point is itself on the mesh, so the hit is that point at distance 0.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.distance = 0f;
            return true;
        }
    }
}
