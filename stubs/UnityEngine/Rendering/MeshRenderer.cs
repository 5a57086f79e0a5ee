// Stand-in for UnityEngine.MeshRenderer (Unity engine): a Renderer of a MeshFilter's mesh; all it
// keeps is what Renderer keeps.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
