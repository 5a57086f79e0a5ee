// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine): a mixer group that audio sources
// send their output to. The callers only hand it on.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
