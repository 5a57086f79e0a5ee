// Stand-in for UnityEngine.GUILayoutOption (Unity engine): a layout hint handed to a GUILayout
// control. Nothing is laid out, so it carries nothing.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }
}
