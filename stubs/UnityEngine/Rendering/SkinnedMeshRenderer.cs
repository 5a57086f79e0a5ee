// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a Renderer of a skinned mesh; all
// it keeps is what Renderer keeps.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
