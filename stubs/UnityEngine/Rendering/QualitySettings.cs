// Stand-in for UnityEngine.QualitySettings (Unity engine): the quality values, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;

        public static int vSyncCount { get; set; } = 1;
    }
}
