// Stand-in for UnityEngine.WaitForSecondsRealtime (Unity engine): like WaitForSeconds, but counts
// unscaled time (Time.realtimeSinceStartup), so a zero timeScale doesn't hold it.
namespace UnityEngine
{
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSecondsRealtime(float time)
        {
            m_seconds = time;
        }
    }
}
