/*
 * Keeps the level's unscaled ambient, fog, reflection, height-fog and light intensities, and
 * applies them multiplied by one scene light scale. It also pushes specular, tint, rim and shadow
 * settings to global shader values. Start collects the scene lights and then calls
 * UpdateShaderGlobals, which records the RenderSettings baselines and re-runs every setter.
 * SceneLightScale must be set after those baselines are recorded. EaseSceneLights animates the
 * scale along a curve in a coroutine. AddTransitionModel turns off shadow casting on a model's
 * renderers, and ResetTransitionModels turns it back on.
 */
using UnityEngine;
using System.Collections;
using Fentera.Cameras;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class LevelLighting : MonoBehaviour
{
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float							m_sceneLightScale = 1.0f;							// The current scale applied to all lights in the scene, to support environmental influences on the lighting.

    [SerializeField]
    [Range(0.0f, 2.0f)]
    private float							m_globalSpecular = 1.0f;							// The multiplier to apply to all specular highlights in the scene

    /// <summary>
    /// GlobalRimMultiplier spreads this one value over three shader globals, each with its own
    /// factor.
    /// </summary>
    [SerializeField]
    [Range(0.00f, 2.0f)]
    private float							m_globalRimMultiplier;

    [SerializeField ]
    private Color							m_globalSpecColor = Color.white;					// The color tinting of the specular highlights, to support environments causing variations

    [SerializeField ]
    private Color							m_globalTint = Color.white;							// The global tint multiplier, to tween between for fights

    [SerializeField]
    private float							m_shadowDistance = 40f;								// The max distance from camera at which shadows are rendered

    [SerializeField]
    private bool                            m_fogEnabled = true;

    /// <summary>
    /// Unscaled baseline taken from RenderSettings, so setting the scale again does not compound.
    /// For example, an ambient of 0.4 at scale 0.5 gives 0.2, and scale 1 restores 0.4.
    /// </summary>
    private Color m_ambientLight;
    private Color m_fogColor;
    /// <summary>
    /// Taken from the default camera prefab's DistanceAndHeightFog and stays at its default when
    /// the level has none.
    /// </summary>
    private Color m_heightFogColor;
    private float m_reflectionIntensity;
    private List<LevelLight> m_sceneLights = new List<LevelLight>();
    /// <summary>
    /// Looked up on every access through the level manager's current level, so it only works once a
    /// level is loaded.
    /// </summary>
    public static LevelLighting Instance { get { return LevelManager.Instance.CurrentLevel.GetComponent<LevelLighting>(); } }


    public float SceneLightScale
    {
        set
        {
            m_sceneLightScale = value;
            Shader.SetGlobalFloat("_LightScale", m_sceneLightScale);

            RenderSettings.ambientLight = m_ambientLight * m_sceneLightScale;
            RenderSettings.fogColor = m_fogColor * m_sceneLightScale;
            // This turns fog back on, since Awake turns it off.
            RenderSettings.fog = m_fogEnabled;
            RenderSettings.reflectionIntensity = m_reflectionIntensity * m_sceneLightScale;

            // Height fog sits on a camera component rather than in RenderSettings, so it is scaled
            // here and skipped when there is no player camera.
            PlayerCamera playerCamera = PlayerCamera.Instance;
            if (playerCamera != null)
            {
                DistanceAndHeightFog fog = playerCamera.GetComponent<DistanceAndHeightFog>();
                if (fog != null)
                {
                    fog.heightFogColor = m_heightFogColor * m_sceneLightScale;
                }
            }

            for (int i = 0; i < m_sceneLights.Count; ++i)
            {
                LevelLight l = m_sceneLights[i];
                // The Unity null check skips lights destroyed since Start.
                if (l.Light)
                    l.Light.intensity = l.Intensity * m_sceneLightScale;
            }
        }
    }


    public float GlobalSpecular
    {
        set
        {
            m_globalSpecular = value;
            Shader.SetGlobalFloat("_GlobalSpecular", m_globalSpecular);
        }
    }


    public Color GlobalTint
    {
        set
        {
            m_globalTint = value;
            Shader.SetGlobalColor("_GlobalTint", m_globalTint);
        }
    }


    public Color GlobalSpecColor
    {
        set
        {
            m_globalSpecColor = value;
            Shader.SetGlobalColor("_GlobalSpecularColor", m_globalSpecColor);
        }
    }


    public float GlobalRimMultiplier
    {
        set
        {
            m_globalRimMultiplier = value;
            // For example, a multiplier of 0.5 sends a front rim strength of 100, a back rim
            // strength of 0.5 and a rim power of 25.
            Shader.SetGlobalFloat("_FrontRimStrength", m_globalRimMultiplier * 200.0f);
            Shader.SetGlobalFloat("_BackRimStrength", m_globalRimMultiplier);
            Shader.SetGlobalFloat("_RimPower", m_globalRimMultiplier * 50.0f);
        }
    }


    public float ShadowDistance
    {
        set
        {
            m_shadowDistance = value;
            QualitySettings.shadowDistance = m_shadowDistance;
        }
    }


    void Awake()
    {
        // Fog stays off until Start reaches the SceneLightScale setter.
        RenderSettings.fog = false;
    }


    void Start()
    {
        // Collect all scene light objects. Don't assume they'll stick around.
        Light[] lightObjects = FindObjectsOfType(typeof(Light)) as Light[];
        foreach (Light l in lightObjects)
        {
            // Don't add sunlight. Hacky but fine
            if (ObjectUtils.GetParent<DontDestroyOnLoad>(l.transform) == null)
                m_sceneLights.Add(new LevelLight()
                {
                    Light = l,
                    Intensity = l.intensity
                });
        }

        // Set all global settings
        UpdateShaderGlobals();
    }


    /// <summary>
    /// Reads whatever RenderSettings hold at the time of the call, so those should still be
    /// unscaled. SceneLightScale is set last because it multiplies the baselines read here.
    /// </summary>
    public void UpdateShaderGlobals()
    {
        m_ambientLight = RenderSettings.ambientLight;
        m_fogColor = RenderSettings.fogColor;
        m_reflectionIntensity = RenderSettings.reflectionIntensity;

        GlobalSpecular = m_globalSpecular;
        GlobalTint = m_globalTint;
        GlobalSpecColor = m_globalSpecColor;
        GlobalRimMultiplier = m_globalRimMultiplier;
        ShadowDistance = m_shadowDistance;

        Level level = Level.Instance;
        if (level != null)
        {
            CameraDefinition cameraPrefab = level.DefaultCameraPrefab;
            if (cameraPrefab != null)
            {
                DistanceAndHeightFog fog = cameraPrefab.GetComponent<DistanceAndHeightFog>();
                if (fog != null)
                {
                    m_heightFogColor = fog.heightFogColor;
                }
            }
        }

        SceneLightScale = m_sceneLightScale;
    }

    private List<Renderer> m_transitionModelRenderers = new List<Renderer>();


    public void AddTransitionModel(Model a_model)
    {
        // Only renderers whose shadows are On are switched off and recorded. ResetTransitionModels
        // restores just those, and a second call for the same model finds them Off and adds
        // nothing twice.
        IEnumerable<Renderer> renderers = a_model.GetComponentsInChildren<Renderer>().
            Where(r => r.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.On);
        foreach (Renderer renderer in renderers)
        {
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            m_transitionModelRenderers.Add(renderer);
        }
    }

    public void ResetTransitionModels()
    {
        for (int i = 0; i < m_transitionModelRenderers.Count; ++i)
        {
            Renderer r = m_transitionModelRenderers[i];
            // Renderers destroyed since they were recorded are skipped.
            if (r)
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }

        m_transitionModelRenderers.Clear();
    }

    public void EaseSceneLights(ITransition a_transition, float a_startProgress, float a_time, AnimationCurve a_lightScale)
    {
        // This stops every coroutine on this component, which ends any ease still running.
        StopAllCoroutines();            // dirty way of braking the other easings

        StartCoroutine(DoEaseSceneLights(a_transition, a_startProgress, a_time, a_lightScale));
    }


    private IEnumerator DoEaseSceneLights(ITransition a_transition, float a_startProgress, float a_time, AnimationCurve a_lightScale)
    {
        // For example, a start progress of 0.25 over 2 seconds begins with 0.5 seconds elapsed and
        // evaluates the curve at 0.25.
        float elapsed = a_startProgress * a_time;
        // With a time of zero, or a start progress of 1 or more, the loop never runs, so there is
        // no division by zero. The final evaluation then sets the end value directly.
        while (!a_transition.Skip & (elapsed < a_time))
        {
            float progress = elapsed / a_time;

            SceneLightScale = a_lightScale.Evaluate(progress);

            yield return null;

            // Time is added after the yield, so the first frame shows the start value.
            elapsed += Time.deltaTime;
        }

        SceneLightScale = a_lightScale.Evaluate(1.0f);
    }


    /// <summary>
    /// Pairs a light with the intensity it had at Start, which is the value the scene scale
    /// multiplies.
    /// </summary>
    private struct LevelLight
    {
        public Light Light;
        public float Intensity;
    }
}
