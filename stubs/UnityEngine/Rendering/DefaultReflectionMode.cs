// Stand-in for UnityEngine.Rendering.DefaultReflectionMode (Unity engine): where the default
// reflection comes from (RenderSettings.defaultReflectionMode).
namespace UnityEngine.Rendering
{
    public enum DefaultReflectionMode
    {
        Skybox = 0,
        Custom = 1
    }
}
