// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset with a name and a length. It
// holds no sample data; Create (the engine's own way to make a clip in code) gives its length from
// the sample count and frequency.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float m_length;

        public float length
        {
            get { return m_length; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }
}
