// Stand-in for UnityEngine.ScaleMode (Unity engine): how GUI.DrawTexture fits a texture in its rect.
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0
    }
}
