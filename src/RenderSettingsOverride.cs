using UnityEngine;

/// <summary>
/// Serializable so these values appear in the inspector as a nested block on the override
/// component.
/// </summary>
[System.Serializable]
public class UserRenderSettings
{
    public bool fog = false;                                                      /// Enable fog?
    public Color fogColor = Color.black;                                          /// The color of the fog.
    public FogMode fogMode = FogMode.ExponentialSquared;                          /// Fog mode to use.
    public float fogDensity = 0;                                                  /// The density of the exponential fog.
    public float fogStartDistance = 1;                                            /// The starting distance of linear fog.
    public float fogEndDistance = 10;                                             /// The end distance of linear fog.

    public Color ambientLight = Color.black;                                      /// The color of the ambient light.

    public float flareFadeSpeed = 0.5f;                                           /// The fade speed of all flares in the scene.
    public float flareStrength = 0.5f;                                            /// The intensity of all flares in the scene.

    public float haloStrength = 1f;                                               /// The strength of the light halos.

    public float shadowDistance = 40f;                                            /// The maximum distance at which shadows are visible.

    public bool useCustomReflection = false;                                      /// Enable custom reflection

    public UnityEngine.Rendering.DefaultReflectionMode reflectionMode =           /// If customReflection is not null and reflectionMode is Custom, Unity uses this cubemap for reflection.
        UnityEngine.Rendering.DefaultReflectionMode.Custom;

    public float reflectionIntensity = 1f;                                        /// The default intensity of reflections.

    public Cubemap customReflection;                                              /// A Cubemap containing the reflection data.
}

/// <summary>
/// Holds per-scene lighting values; nothing is written to the globals until Apply is called. Awake
/// only registers the instance.
/// </summary>
public class RenderSettingsOverride : MonoBehaviour, IGlobalSingleton
{
    [SerializeField]
    UserRenderSettings renderSettings;

    /// <summary>
    /// Overwrites the global RenderSettings, so the values stay in effect after a scene change
    /// until something writes them again.
    /// </summary>
    public void Apply()
    {
        //Fog
        RenderSettings.fog = renderSettings.fog;
        RenderSettings.fogColor = renderSettings.fogColor;
        // All fog fields are written regardless of mode: density is used only by the exponential
        // modes, start and end distance only by Linear.
        RenderSettings.fogDensity = renderSettings.fogDensity;
        RenderSettings.fogStartDistance = renderSettings.fogStartDistance;
        RenderSettings.fogEndDistance = renderSettings.fogEndDistance;
        RenderSettings.fogMode = renderSettings.fogMode;

        //Ambient lighting
        RenderSettings.ambientLight = renderSettings.ambientLight;

        //Sun flare
        RenderSettings.flareFadeSpeed = renderSettings.flareFadeSpeed;
        RenderSettings.flareStrength = renderSettings.flareStrength;

        //Halo
        RenderSettings.haloStrength = renderSettings.haloStrength;

        //Quality settings
        QualitySettings.shadowDistance = renderSettings.shadowDistance;

        //Reflection
        if (renderSettings.useCustomReflection)
        {
            RenderSettings.defaultReflectionMode = renderSettings.reflectionMode;
            RenderSettings.reflectionIntensity = renderSettings.reflectionIntensity;
            RenderSettings.customReflection = renderSettings.customReflection;
        }
    }

    public static RenderSettingsOverride Instance { get; private set; }
    public bool HasInstance { get { return Instance != null; } }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
