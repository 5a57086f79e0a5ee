// Stand-in for UnityEngine.DepthTextureMode (Unity engine): the extra textures a camera renders.
namespace UnityEngine
{
    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }
}
