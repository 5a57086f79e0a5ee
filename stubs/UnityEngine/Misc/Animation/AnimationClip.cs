// Stand-in for UnityEngine.AnimationClip (Unity engine): an animation asset with a name and a
// length in seconds. It holds no curves, so sampling it poses nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private float m_length;

        public float length
        {
            get { return m_length; }
            // Stand-in only: the engine derives the length from the asset's curves.
            set { m_length = value; }
        }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
