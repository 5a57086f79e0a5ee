// Stand-in for UnityEngine.QualitySettings (Unity engine): the quality values and the current
// quality level, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_qualityLevel;

        public static float shadowDistance { get; set; } = 150f;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return s_qualityLevel;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_qualityLevel = index;
        }
    }
}
