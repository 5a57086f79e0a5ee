// Stand-in for UnityEngine.AnimationEvent (Unity engine): an event of an animation clip: the time
// in the clip at which it fires, the function it calls and the parameters its handler reads.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time { get; set; }

        public string functionName { get; set; }

        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public string stringParameter { get; set; }
    }
}
