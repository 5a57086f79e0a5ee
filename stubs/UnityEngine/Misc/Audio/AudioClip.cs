// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset with a name. It holds no sample
// data, so its length is 0.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }
}
