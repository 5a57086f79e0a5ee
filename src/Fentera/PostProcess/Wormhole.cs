/*
 * Renders an animated tunnel transition as a camera image effect, drawing each frame through a
 * shader material that blends a start image and an end image. StartTransitionToMidFade fades the
 * tunnel in over the live camera image, then waits while m_infiniteLoad is true, then snapshots a
 * frame into the start cache. StartTransitionToEndFade then blends toward the live source, unwinds
 * the rotation, fades out, disables the camera and frees the caches. Each rendered frame,
 * OnRenderImage advances position and rotation and fills a cache when a copy flag is set. It also
 * derives noise, stretch, tunnel fade, bloom and dispersion from FadeIn and passes everything to
 * the material. Sound prefabs are instantiated once in play mode and switched on and off by the
 * two coroutines.
 */
using System.Collections;
using Sapphire.PostProcess;
using UnityEngine;

namespace Fentera.PostProcess
{
    using Graphics = UnityEngine.Graphics;
  [ExecuteInEditMode]
  [RequireComponent(typeof(Camera))]
  public class Wormhole : MonoBehaviour
  {
    /// <summary>
    /// StartTransitionToMidFade keeps yielding after its fade-in for as long as this is true. This
    /// class never writes it, so the mid phase only completes once it is set false from outside.
    /// </summary>
    [SerializeField]
    private bool m_infiniteLoad = true;
    [SerializeField]
    private SoundEffectController m_introSoundEffectPrefab;
    [SerializeField]
    private SoundEffectController m_loadingSoundEffectPrefab;
    [SerializeField]
    private SoundEffectController m_outroSoundEffectPrefab;
    /// <summary>
    /// Master fade from 0 to 1. UpdateFadeIn maps it through the curves to noise, tunnel fade,
    /// stretch, bloom and dispersion on every rendered frame, so direct writes to those derived
    /// fields are overwritten.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1f)]
    private float m_fadeIn;
    /// <summary>
    /// Passed to the shader as _Transition; StartTransitionToEndFade ramps it from 0 to 1.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1f)]
    private float m_transition;
    /// <summary>
    /// The inspector allows 0 to 5, but UpdateFadeIn overwrites this each frame with a value
    /// between 0 and 2.5.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 5f)]
    private float m_textureStretch;
    [SerializeField]
    private AnimationCurve m_textureStretchCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_fadeInCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_slowDownCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_noiseStrengthCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_tunnelFadeCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_rotationSpeedCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_rotationOffsetAlphaCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    [SerializeField]
    private AnimationCurve m_rotationOutCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    /// <summary>
    /// Units per second added to m_currentPosition in OnRenderImage. The mid fade sets it to -1,
    /// and the end fade ramps it from -0.1 to 1.
    /// </summary>
    [SerializeField]
    [Range(-2f, 2f)]
    private float m_speed = 1f;
    /// <summary>
    /// Radians per second added to m_currentRotation in OnRenderImage.
    /// </summary>
    [SerializeField]
    [Range(-2f, 2f)]
    private float m_rotationSpeed = 0.3f;
    [SerializeField]
    [Range(0.0f, 1f)]
    private float m_noiseStrength;
    [SerializeField]
    [Range(0.0f, 1f)]
    private float m_rotationOffsetAlpha;
    [SerializeField]
    [Range(0.0f, 1f)]
    private float m_tunnelFade;
    [SerializeField]
    private Vector2 m_centerOffset = Vector2.zero;
    [SerializeField]
    private Texture2D m_noiseTexture;
    [SerializeField]
    [Range(0.0f, 1f)]
    private float m_chromaticAberrationStrength = 0.2f;
    [SerializeField]
    private AnimationCurve m_chromaticAberrationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1f, 1f);
    /// <summary>
    /// Chooses which shader slot gets the live source. When true, the source is the start texture
    /// and the end cache is the end texture. When false, the start cache is the start texture and
    /// the source is the end texture.
    /// </summary>
    private bool m_startTextureIsCameraTexture = true;
    /// <summary>
    /// Both caches are allocated in OnRenderImage when requested and released by ClearCaches; they
    /// stay null until a frame has been rendered after the request.
    /// </summary>
    private RenderTexture m_startCache;
    private RenderTexture m_endCache;
    private float m_currentPosition;
    private float m_currentRotation;
    private float m_currentOffsetTime;
    /// <summary>
    /// Request flags that the next OnRenderImage consumes, because the source image is only
    /// available there.
    /// </summary>
    private bool m_copyMainTextureToStartCache;
    private bool m_copyMainTextureToEndCache;
    [SerializeField]
    private Shader m_shader;
    private Material m_material;
    /// <summary>
    /// Accumulated in Update from Time.deltaTime and sent to the shader as _CurrentScaledTime,
    /// separately from the position and rotation advanced in OnRenderImage.
    /// </summary>
    private float m_currentScaledTime;
    private HoFUberPostProcessing m_bloom;
    private ChromaticAberration m_chromaticAberration;
    /// <summary>
    /// Reset to true by OnEnable and CheckSupport; set to false by NotSupported.
    /// </summary>
    private bool m_isSupported = true;
    private SoundEffectController m_introSoundEffectController;
    private SoundEffectController m_loadingSoundEffectController;
    private SoundEffectController m_outroSoundEffectController;

    public float FadeIn
    {
      get
      {
        return this.m_fadeIn;
      }
      set
      {
        this.m_fadeIn = value;
      }
    }

    public float Transition
    {
      get
      {
        return this.m_transition;
      }
      set
      {
        this.m_transition = value;
      }
    }

    public float TextureStretch
    {
      get
      {
        return this.m_textureStretch;
      }
      set
      {
        this.m_textureStretch = value;
      }
    }

    public AnimationCurve TextureStretchCurve
    {
      get
      {
        return this.m_textureStretchCurve;
      }
      set
      {
        this.m_textureStretchCurve = value;
      }
    }

    public float NoiseStrength
    {
      get
      {
        return this.m_noiseStrength;
      }
      set
      {
        this.m_noiseStrength = value;
      }
    }

    public AnimationCurve FadeInCurve
    {
      get
      {
        return this.m_fadeInCurve;
      }
      set
      {
        this.m_fadeInCurve = value;
      }
    }

    public AnimationCurve SlowDownCurve
    {
      get
      {
        return this.m_slowDownCurve;
      }
      set
      {
        this.m_slowDownCurve = value;
      }
    }

    public AnimationCurve NoiseStrengthCurve
    {
      get
      {
        return this.m_noiseStrengthCurve;
      }
      set
      {
        this.m_noiseStrengthCurve = value;
      }
    }

    public AnimationCurve TunnelFadeCurve
    {
      get
      {
        return this.m_tunnelFadeCurve;
      }
      set
      {
        this.m_tunnelFadeCurve = value;
      }
    }

    public AnimationCurve RotationSpeedCurve
    {
      get
      {
        return this.m_rotationSpeedCurve;
      }
      set
      {
        this.m_rotationSpeedCurve = value;
      }
    }

    public AnimationCurve RotationOffsetAlphaCurve
    {
      get
      {
        return this.m_rotationOffsetAlphaCurve;
      }
      set
      {
        this.m_rotationOffsetAlphaCurve = value;
      }
    }

    public AnimationCurve RotationOutCurve
    {
      get
      {
        return this.m_rotationOutCurve;
      }
      set
      {
        this.m_rotationOutCurve = value;
      }
    }

    public float Speed
    {
      get
      {
        return this.m_speed;
      }
      set
      {
        this.m_speed = value;
      }
    }

    public float RotationSpeed
    {
      get
      {
        return this.m_rotationSpeed;
      }
      set
      {
        this.m_rotationSpeed = value;
      }
    }

    public float RotationOffsetAlpha
    {
      get
      {
        return this.m_rotationOffsetAlpha;
      }
      set
      {
        this.m_rotationOffsetAlpha = value;
      }
    }

    public float TunnelFade
    {
      get
      {
        return this.m_tunnelFade;
      }
      set
      {
        this.m_tunnelFade = value;
      }
    }

    public Vector2 CenterOffset
    {
      get
      {
        return this.m_centerOffset;
      }
      set
      {
        this.m_centerOffset = value;
      }
    }

    public Texture2D NoiseTexture
    {
      get
      {
        return this.m_noiseTexture;
      }
      set
      {
        this.m_noiseTexture = value;
      }
    }

    public float ChromaticAberrationStrength
    {
      get
      {
        return this.m_chromaticAberrationStrength;
      }
      set
      {
        this.m_chromaticAberrationStrength = value;
      }
    }

    public AnimationCurve ChromaticAberrationCurve
    {
      get
      {
        return this.m_chromaticAberrationCurve;
      }
      set
      {
        this.m_chromaticAberrationCurve = value;
      }
    }

    /// <summary>
    /// Only raises a flag; the copy happens at the start of the next OnRenderImage, before textures
    /// are bound.
    /// </summary>
    public void CopyMainTextureToStartCache()
    {
      this.m_copyMainTextureToStartCache = true;
    }

    public void CopyMainTextureToEndCache()
    {
      this.m_copyMainTextureToEndCache = true;
    }

    /// <summary>
    /// Object.Destroy is deferred to the end of the frame, so the fields are nulled now to stop
    /// OnRenderImage from binding textures that are about to be destroyed.
    /// </summary>
    public void ClearCaches()
    {
      UnityEngine.Object.Destroy(this.m_startCache);
      UnityEngine.Object.Destroy(this.m_endCache);
      this.m_startCache = (RenderTexture) null;
      this.m_endCache = (RenderTexture) null;
    }

    public IEnumerator StartTransitionToMidFade()
    {
      // Waits one frame, then resets speed, fades and rotation so each run starts from the same
      // state whatever a previous transition left behind.
      yield return null;
      this.m_startTextureIsCameraTexture = true;
      this.m_speed = -1f;
      this.m_fadeIn = 0.0f;
      this.m_transition = 0.0f;
      this.m_currentRotation = 0.0f;
      this.m_rotationSpeed = 0.0f;
      this.GetComponent<Camera>().enabled = true;
      if (this.m_introSoundEffectController)
        this.m_introSoundEffectController.gameObject.SetActive(true);
      if (this.m_loadingSoundEffectController)
      {
        this.m_loadingSoundEffectController.Volume = 1f;
        this.m_loadingSoundEffectController.gameObject.SetActive(true);
      }
      float duration = 3f;
      float timer = 0.0f;
      while (timer < duration)
      {
        // The timer stops while timeScale is 0, so a pause freezes the fade. The step is clamped
        // to 0.1 s, so a long hitch advances the timer by at most 0.1 s. At 30 fps the 3-second
        // ramp takes about 90 frames.
        if ((double) Time.timeScale > 0.0)
          timer += Mathf.Clamp(Time.deltaTime, 0.0f, 0.1f);
        float ratio = Mathf.Clamp01(timer / duration);
        this.m_fadeIn = this.m_fadeInCurve.Evaluate(ratio);
        // The curve is scaled by 0.25, so a curve value of 1 gives 0.25 radians per second.
        this.m_rotationSpeed = this.m_rotationSpeedCurve.Evaluate(ratio) * 0.25f;
        // Lerp from 0 to 1 returns the curve value clamped to the 0 to 1 range.
        this.m_rotationOffsetAlpha = Mathf.Lerp(0.0f, 1f, this.m_rotationOffsetAlphaCurve.Evaluate(ratio));
        yield return null;
      }
      Debug.Log("Mid Phase 1 complete");
      while (this.m_infiniteLoad)
        yield return null;
      if (this.m_introSoundEffectController)
        this.m_introSoundEffectController.gameObject.SetActive(false);
      Debug.Log("Mid Phase 2 complete");
      // The snapshot is requested before the slots are switched. On the next render, OnRenderImage
      // copies the frame into the start cache and only then binds it as the start texture, so the
      // cache exists by the time it is needed.
      this.CopyMainTextureToStartCache();
      this.m_startTextureIsCameraTexture = false;
      yield return null;
    }

    public IEnumerator StartTransitionToEndFade()
    {
      // Assumes the tunnel is fully visible, so FadeIn is forced to 1 whatever the mid phase
      // reached.
      this.m_fadeIn = 1f;
      this.GetComponent<Camera>().enabled = true;
      if (this.m_outroSoundEffectController)
        this.m_outroSoundEffectController.gameObject.SetActive(true);
      this.m_rotationSpeed = 0.0f;
      // Subtracts one full turn, then adds it back if the value is at or below -2π. A value
      // already wrapped into (-2π, 2π) ends up in (-2π, 0), so the later Lerp toward 0 always
      // turns forward by less than one turn. For example, 1.0 becomes -5.28, and -1.0 becomes
      // -7.28 and then about -0.997.
      this.m_currentRotation -= 6.28318548f;
      if ((double) this.m_currentRotation <= -6.28318548276138)
        this.m_currentRotation += 6.28318548f;
      float startRotation = this.m_currentRotation;
      float duration = 0.5f;
      float timer = 0.0f;
      while (timer < duration)
      {
        // Unlike the mid fade, this timer also advances while timeScale is 0.
        timer += Mathf.Clamp(Time.deltaTime, 0.0f, 0.1f);
        float ratio = Mathf.Clamp01(timer / duration);
        this.m_speed = Mathf.SmoothStep(-0.1f, 1f, ratio);
        this.m_transition = Mathf.SmoothStep(0.0f, 1f, ratio);
        if (this.m_loadingSoundEffectController)
          this.m_loadingSoundEffectController.Volume = Mathf.SmoothStep(1f, 0.0f, ratio);
        // Over 0.5 s, rotation eases from startRotation to 0 along m_rotationOutCurve while speed,
        // transition and loading volume follow SmoothStep.
        this.m_currentRotation = Mathf.Lerp(startRotation, 0.0f, this.m_rotationOutCurve.Evaluate(ratio));
        this.m_rotationOffsetAlpha = Mathf.Lerp(1f, 0.0f, this.m_rotationOffsetAlphaCurve.Evaluate(ratio));
        yield return null;
      }
      // Second phase: FadeIn eases from 1 to 0 over 2 seconds, which drives every derived effect
      // back to its zero value.
      float fadeDuration = 2f;
      timer = 0.0f;
      while (timer < fadeDuration)
      {
        timer += Mathf.Clamp(Time.deltaTime, 0.0f, 0.1f);
        float fadeRatio = Mathf.Clamp01(timer / fadeDuration);
        this.m_fadeIn = Mathf.SmoothStep(1f, 0.0f, fadeRatio);
        yield return null;
      }
      if (this.m_loadingSoundEffectController)
        this.m_loadingSoundEffectController.gameObject.SetActive(false);
      if (this.m_outroSoundEffectController)
        this.m_outroSoundEffectController.gameObject.SetActive(false);
      // The camera is disabled before ClearCaches, so OnRenderImage no longer runs while the
      // caches are being destroyed.
      this.GetComponent<Camera>().enabled = false;
      this.ClearCaches();
    }

    private void Awake()
    {
      // The camera starts disabled, so the effect only renders while a transition coroutine has
      // enabled it.
      this.GetComponent<Camera>().enabled = false;
      this.m_bloom = this.GetComponent<HoFUberPostProcessing>();
      this.m_chromaticAberration = this.GetComponent<ChromaticAberration>();
      this.CreateSoundEffects();
    }

    /// <summary>
    /// The material is destroyed on disable; CheckResources builds a new one on the next rendered
    /// frame.
    /// </summary>
    private void OnDisable()
    {
      if (!this.m_material)
        return;
      UnityEngine.Object.DestroyImmediate(this.m_material);
    }

    private void Update()
    {
      this.m_currentScaledTime += Time.deltaTime;
    }

    /// <summary>
    /// Maps FadeIn through each curve. With the default linear curves and FadeIn at 0.5, tunnel
    /// fade and noise are 0.5 and stretch is 1.25. Bloom strength follows FadeIn directly, with
    /// lens dirt held at 0. Each optional component is touched only if it was found in Awake.
    /// </summary>
    private void UpdateFadeIn()
    {
      this.m_noiseStrength = Mathf.Lerp(0.0f, 1f, this.FadeIn);
      this.m_tunnelFade = Mathf.Lerp(0.0f, 1f, this.m_tunnelFadeCurve.Evaluate(this.FadeIn));
      this.m_noiseStrength = Mathf.Lerp(0.0f, 1f, this.m_noiseStrengthCurve.Evaluate(this.FadeIn));
      this.m_textureStretch = Mathf.Lerp(0.0f, 2.5f, this.m_textureStretchCurve.Evaluate(this.FadeIn));
      if (this.m_chromaticAberration)
        this.m_chromaticAberration.Dispersion = this.m_chromaticAberrationCurve.Evaluate(this.m_fadeIn) * this.m_chromaticAberrationStrength;
      if (!this.m_bloom)
        return;
      this.m_bloom.Strength = this.FadeIn;
      this.m_bloom.LensDirtStrength = 0.0f;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
      // When resources are missing or unsupported, the image passes through unchanged.
      if (!this.CheckResources())
      {
        Graphics.Blit((Texture) source, destination);
      }
      else
      {
        // Repeat wrapping makes shader samples outside the 0 to 1 UV range tile instead of
        // clamping at the edge.
        source.wrapMode = TextureWrapMode.Repeat;
        this.m_currentOffsetTime += Time.deltaTime;
        this.m_currentPosition += this.Speed * Time.deltaTime;
        this.m_currentRotation += this.RotationSpeed * Time.deltaTime;
        // Wraps the angle by one turn per frame, keeping it within (-2π, 2π); for example, 6.5
        // becomes about 0.217.
        if ((double) this.m_currentRotation >= 6.28318548276138)
          this.m_currentRotation -= 6.28318548f;
        if ((double) this.m_currentRotation <= -6.28318548276138)
          this.m_currentRotation += 6.28318548f;
        if (this.m_copyMainTextureToStartCache)
        {
          // Matches the source's size and format, with no depth buffer, and copies its wrap mode
          // so the cache tiles the same way.
          this.m_startCache = new RenderTexture(source.width, source.height, 0, source.format);
          this.m_startCache.wrapMode = source.wrapMode;
          Graphics.Blit((Texture) source, this.m_startCache);
          this.m_copyMainTextureToStartCache = false;
        }
        if (this.m_copyMainTextureToEndCache)
        {
          this.m_endCache = new RenderTexture(source.width, source.height, 0, source.format);
          this.m_endCache.wrapMode = source.wrapMode;
          Graphics.Blit((Texture) source, this.m_endCache);
          this.m_copyMainTextureToEndCache = false;
        }
        this.UpdateFadeIn();
        this.m_material.SetFloat("_CurrentScaledTime", this.m_currentScaledTime);
        this.m_material.SetFloat("_Transition", this.m_transition);
        this.m_material.SetFloat("_NoiseStrength", this.m_noiseStrength);
        this.m_material.SetFloat("_TextureStretch", this.m_textureStretch);
        this.m_material.SetFloat("_TunnelFade", this.m_tunnelFade);
        this.m_material.SetFloat("_CurrentPosition", this.m_currentPosition);
        this.m_material.SetFloat("_CurrentRotationRadians", this.m_currentRotation);
        this.m_material.SetFloat("_RotationOffsetAlpha", this.m_rotationOffsetAlpha);
        this.m_material.SetVector("_CenterOffset", new Vector4(this.m_centerOffset.x, this.m_centerOffset.y, 0.0f, 0.0f));
        this.m_material.SetTexture("_NoiseTexture", (Texture) this.m_noiseTexture);
        // Both source flags are cleared first, and the branch below sets exactly one of them back
        // to 1.
        this.m_material.SetInt("_StartColorTextureIsSource", 0);
        this.m_material.SetInt("_EndColorTextureIsSource", 0);
        if (this.m_startTextureIsCameraTexture)
        {
          this.m_material.SetTexture("_StartColorTexture", (Texture) source);
          this.m_material.SetInt("_StartColorTextureIsSource", 1);
          // The end texture is bound only once an end cache exists; until then the material keeps
          // whatever texture it already had in that slot.
          if (this.m_endCache)
            this.m_material.SetTexture("_EndColorTexture", (Texture) this.m_endCache);
        }
        else
        {
          if (this.m_startCache)
            this.m_material.SetTexture("_StartColorTexture", (Texture) this.m_startCache);
          this.m_material.SetTexture("_EndColorTexture", (Texture) source);
          this.m_material.SetInt("_EndColorTextureIsSource", 1);
        }
        Graphics.Blit((Texture) source, destination, this.m_material);
      }
    }

    /// <summary>
    /// Does nothing outside play mode. Each controller is instantiated as a child of this transform
    /// only when its prefab is set and no controller exists yet, and it starts inactive until a
    /// coroutine enables it.
    /// </summary>
    private void CreateSoundEffects()
    {
      if (!Application.isPlaying)
        return;
      if (this.m_introSoundEffectPrefab && !this.m_introSoundEffectController)
      {
        GameObject introObject = UnityEngine.Object.Instantiate<GameObject>(this.m_introSoundEffectPrefab.gameObject, this.transform);
        this.m_introSoundEffectController = introObject.GetComponent<SoundEffectController>();
        this.m_introSoundEffectController.gameObject.SetActive(false);
      }
      if (this.m_loadingSoundEffectPrefab && !this.m_loadingSoundEffectController)
      {
        GameObject loadingObject = UnityEngine.Object.Instantiate<GameObject>(this.m_loadingSoundEffectPrefab.gameObject, this.transform);
        this.m_loadingSoundEffectController = loadingObject.GetComponent<SoundEffectController>();
        this.m_loadingSoundEffectController.gameObject.SetActive(false);
      }
      if (!this.m_outroSoundEffectPrefab || this.m_outroSoundEffectController)
        return;
      GameObject outroObject = UnityEngine.Object.Instantiate<GameObject>(this.m_outroSoundEffectPrefab.gameObject, this.transform);
      this.m_outroSoundEffectController = outroObject.GetComponent<SoundEffectController>();
      this.m_outroSoundEffectController.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs every rendered frame. The material is rebuilt only when CheckShaderAndCreateMaterial
    /// cannot reuse it.
    /// </summary>
    private bool CheckResources()
    {
      this.CheckSupport();
      this.m_material = this.CheckShaderAndCreateMaterial(this.m_shader, this.m_material);
      if (!this.m_isSupported)
        this.ReportAutoDisable();
      return this.m_isSupported;
    }

    /// <summary>
    /// Returns the existing material when the shader is supported and unchanged. A missing shader
    /// disables the component; an unsupported shader disables it through NotSupported. Otherwise a
    /// new material is created with DontSave, so it is not saved with the scene.
    /// </summary>
    private Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
    {
      if (!s)
      {
        Debug.Log("Missing shader in " + this.ToString());
        this.enabled = false;
        return (Material) null;
      }
      if (s.isSupported && m2Create && m2Create.shader == s)
        return m2Create;
      if (!s.isSupported)
      {
        this.NotSupported();
        Debug.Log("The shader " + s.ToString() + " on effect " + this.ToString() + " is not supported on this platform!");
        return (Material) null;
      }
      m2Create = new Material(s);
      m2Create.hideFlags = HideFlags.DontSave;
      if (m2Create)
        return m2Create;
      return (Material) null;
    }

    /// <summary>
    /// Builds the material before the first rendered frame.
    /// </summary>
    private void Start()
    {
      this.CheckResources();
    }

    private void OnEnable()
    {
      this.m_isSupported = true;
    }

    /// <summary>
    /// Resets the flag to true and then clears it through NotSupported if the platform does not
    /// support image effects.
    /// </summary>
    private bool CheckSupport()
    {
      this.m_isSupported = true;
      if (SystemInfo.supportsImageEffects)
        return true;
      this.NotSupported();
      return false;
    }

    private void NotSupported()
    {
      // Disabling the component stops Unity from calling OnRenderImage on it.
      this.enabled = false;
      this.m_isSupported = false;
    }

    private void ReportAutoDisable()
    {
      Debug.LogWarning("The image effect " + this.ToString() + " has been disabled as it's not supported on the current platform.");
    }
  }
}
