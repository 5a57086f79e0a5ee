// Stand-in for UnityEngine.Cubemap (Unity engine): a cube texture asset, held by reference
// (RenderSettings.customReflection).
namespace UnityEngine
{
    public sealed class Cubemap : Texture
    {
    }
}
