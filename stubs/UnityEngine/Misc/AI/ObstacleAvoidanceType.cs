// Stand-in for UnityEngine.AI.ObstacleAvoidanceType (Unity engine): how carefully an agent avoids
// others.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        HighQualityObstacleAvoidance = 4
    }
}
