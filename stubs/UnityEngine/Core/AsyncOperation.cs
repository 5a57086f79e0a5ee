// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation (a scene load or unload,
// UnloadUnusedAssets) that the frame loop finishes at the end of a frame. A coroutine that yields
// it resumes in the first later frame in which it is done. A scene load whose allowSceneActivation
// is false holds at progress 0.9 until it is set true, as in the engine.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;
        private float m_progress;
        private bool m_allowSceneActivation = true;

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            get { return m_progress; }
        }

        public bool allowSceneActivation
        {
            get { return m_allowSceneActivation; }
            set { m_allowSceneActivation = value; }
        }

        internal void SetProgress(float a_progress)
        {
            m_progress = a_progress;
        }

        internal void Complete()
        {
            m_progress = 1f;
            m_isDone = true;
        }
    }
}
