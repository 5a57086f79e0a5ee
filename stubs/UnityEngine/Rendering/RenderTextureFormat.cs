// Stand-in for UnityEngine.RenderTextureFormat (Unity engine): the format of a RenderTexture
// (RenderTexture.format); only the format that the stand-in hands out itself.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        Default = 7
    }
}
