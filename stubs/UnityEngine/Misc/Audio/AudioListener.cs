// Stand-in for UnityEngine.AudioListener (Unity engine): the component that hears the scene, and
// the global listener volume, kept as set (1 at start).
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        private static float s_volume = 1f;

        public static float volume
        {
            get { return s_volume; }
            set { s_volume = value; }
        }
    }
}
