// Stand-in for UnityEngine.SystemInfo (Unity engine): the capabilities of the machine the code asks
// about. The stand-in's image effects (plain objects that keep their settings) are always available.
namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }
}
