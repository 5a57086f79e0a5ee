// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's fog, ambient light, skybox,
// reflection and flare settings, kept as they are set (starting at the engine's defaults for a
// new scene).
namespace UnityEngine
{
    /// <summary>
    /// Holds each setting in a plain static property with no scene behind it, unlike Unity, where
    /// these values come from the active scene's settings.
    /// </summary>
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;

        public static UnityEngine.Rendering.AmbientMode ambientMode { get; set; } = UnityEngine.Rendering.AmbientMode.Skybox;
        public static Color ambientLight { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;

        public static Material skybox { get; set; }
        public static UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode { get; set; } = UnityEngine.Rendering.DefaultReflectionMode.Skybox;
        public static Cubemap customReflection { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;

        public static float haloStrength { get; set; } = 0.5f;
        public static float flareStrength { get; set; } = 1f;
        public static float flareFadeSpeed { get; set; } = 3f;
    }
}
