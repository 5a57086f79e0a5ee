// Stand-in for UnityEngine.Rendering.AmbientMode (Unity engine): the kind of ambient light
// (RenderSettings.ambientMode, the value that an environment state carries).
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1
    }
}
