// Stand-in for UnityEngine.FilterMode (Unity engine): how a texture is filtered.
namespace UnityEngine
{
    public enum FilterMode
    {
        Bilinear = 1
    }
}
