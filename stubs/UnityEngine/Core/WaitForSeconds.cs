// Stand-in for UnityEngine.WaitForSeconds (Unity engine): a coroutine that yields it resumes in the
// first later frame at which the given seconds of scaled time (Time.time) have passed.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }
}
