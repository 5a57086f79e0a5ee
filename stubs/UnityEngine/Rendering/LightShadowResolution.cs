// Stand-in for UnityEngine.Rendering.LightShadowResolution (Unity engine): a light's shadow map
// resolution.
namespace UnityEngine.Rendering
{
    public enum LightShadowResolution
    {
        FromQualitySettings = -1
    }
}
