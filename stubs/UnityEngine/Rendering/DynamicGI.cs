// Stand-in for UnityEngine.DynamicGI (Unity engine): the realtime global illumination settings,
// kept as set. There is no lighting to recompute.
namespace UnityEngine
{
    public static class DynamicGI
    {
        public static float updateThreshold { get; set; } = 1f;
        public static bool synchronousMode { get; set; }

        /// <summary>In the engine this schedules the environment lighting to be recomputed; nothing is lit here.</summary>
        public static void UpdateEnvironment()
        {
        }
    }
}
