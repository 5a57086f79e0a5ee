// Stand-in for UnityEngine.TextureWrapMode (Unity engine): how a texture is sampled past its edge.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
