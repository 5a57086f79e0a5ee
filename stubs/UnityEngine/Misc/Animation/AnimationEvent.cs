// Stand-in for UnityEngine.AnimationEvent (Unity engine): an event fired from an animation, with
// the parameters its handler reads.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public string stringParameter { get; set; }
    }
}
