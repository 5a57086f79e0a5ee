// Stand-in for UnityEngine.Resolution (Unity engine): one screen mode, width by height at a
// refresh rate.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
}
