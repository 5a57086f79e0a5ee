// Stand-in for UnityEngine.TextureFormat (Unity engine): a Texture2D's pixel format.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1
    }
}
