// Stand-in for UnityEngine.Time (Unity engine): the clock of the frame loop (EngineLoop). Each frame
// lasts EngineLoop.FrameTime of unscaled time and FrameTime * timeScale of scaled time; the values
// read during a frame are those of its start. realtimeSinceStartup follows the loop too (unscaled),
// so that runs and tests are repeatable.
namespace UnityEngine
{
    public class Time
    {
        internal static double s_time;
        internal static double s_unscaledTime;
        internal static double s_fixedTime;
        internal static double s_levelLoadTime;
        internal static int s_frameCount;
        private static float s_timeScale = 1f;

        /// <summary>A FixedUpdate step is running: time and deltaTime are those of the step.</summary>
        internal static bool s_inFixedStep;

        /// <summary>
        /// The scaled length of a frame, EngineLoop.FrameTime * timeScale; in FixedUpdate, the fixed
        /// step (FrameTime).
        /// </summary>
        public static float deltaTime
        {
            get { return s_inFixedStep ? EngineLoop.FrameTime : EngineLoop.FrameTime * s_timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineLoop.FrameTime; }
        }

        /// <summary>Scaled time at the start of this frame; in FixedUpdate, that of the step.</summary>
        public static float time
        {
            get { return (float)(s_inFixedStep ? s_fixedTime : s_time); }
        }

        public static float unscaledTime
        {
            get { return (float)s_unscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_unscaledTime; }
        }

        /// <summary>Scaled time of the latest FixedUpdate step.</summary>
        public static float fixedTime
        {
            get { return (float)s_fixedTime; }
        }

        /// <summary>Scaled time since the latest scene load in the single mode finished.</summary>
        public static float timeSinceLevelLoad
        {
            get { return (float)(s_time - s_levelLoadTime); }
        }

        /// <summary>The number of frames run so far.</summary>
        public static int frameCount
        {
            get { return s_frameCount; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value; }
        }

        internal static void Reset()
        {
            s_time = 0.0;
            s_unscaledTime = 0.0;
            s_fixedTime = 0.0;
            s_levelLoadTime = 0.0;
            s_frameCount = 0;
            s_timeScale = 1f;
            s_inFixedStep = false;
        }
    }
}
