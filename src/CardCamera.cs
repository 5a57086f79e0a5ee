/*
 * Drives the main view from a stack of ICameraProperties sources, exposed as a singleton. Awake
 * puts StartCamera at the base of the stack as the first active source, Start finds the transform
 * to move through UI3D, and LateUpdate copies the active source's pose and field of view onto it.
 * Add pushes a source and starts a coroutine that eases from the current source to it, with a
 * CameraBlend acting as the active source meanwhile. Remove eases back to the source beneath. Each
 * new blend first stops every coroutine on the component, so only one blend runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Fentera.Cameras;

public class CardCamera : MonoBehaviour
{
    public static CardCamera Instance { get { return m_instance; } }
    public AttractCamera AttractCamera { get { return m_attractCamera; } }
    public FixedCamera DeckBuilderCamera { get { return m_deckBuilderCamera; } }
    public FixedCamera DeckBuilderBuildCamera { get { return m_deckBuilderBuildCamera; } }
    public FixedCamera DeckBuilderFillCamera { get { return m_deckBuilderFillCamera; } }
    public FixedCamera MapCamera { get { return m_mapCamera; } }
    public FixedMovementCamera RevealCamera { get { return m_revealCamera; } }
    public FixedCamera CourtCamera { get { return m_courtCamera; } }
    public FixedCamera WheelCamera { get { return m_wheelCamera; } }
    public FixedCamera PendulumCamera { get { return m_pendulumCamera; } }
    public FixedCamera DiceCamera { get { return m_diceCamera; } }
    public FixedCamera DiceSelectCamera { get { return m_diceSelectCamera; } }
    public FixedCamera DiceCardZoomCamera { get { return m_diceCardZoomCamera; } }
    public FixedCamera ChallengeMapCamera { get { return m_challengeMapCamera; } }
    public FixedCamera ExitCombatCamera { get { return m_exitCombatCamera; } }
    public EnterCombatCamera EnterCombatCamera { get { return m_enterCombatCamera; } }
    public EnterCombatCamera EnterCustomisationMapCamera { get { return m_enterCustomisationMapCamera; } }
    public FixedCamera StartCamera { get { return m_startCamera; } }
    public FixedCamera ExitCustomisationMapCamera { get { return m_exitCustomisationMapCamera; } }
    public GenericAnimatedCamera IntroCamera { get { return m_introCamera; } }
    public GenericAnimatedCamera EndlessIntroCamera { get { return m_endlessIntroCamera; } }
    public AnimatorProxy Animator { get { return m_animator; } }
    public float EaseDuration { get { return m_easeDuration; } set { m_easeDuration = value; } }
	/// <summary>
	/// Tests the active source's type rather than m_isBlending, so it stays false while a blend is
	/// still waiting out its delay.
	/// </summary>
	public bool IsActiveCameraBlending { get { return (m_activeCamera is CameraBlend ? true : false); } }
    public bool UsePlayerCamera { set { m_usePlayerCamera = value; } }
    public string DefaultColorProfile { get { return m_defaultColorProfile; } }
    public ICameraProperties TopCamera { get { return m_cameraStack.Count > 0 ? m_cameraStack[m_cameraStack.Count-1] : null; } }

    private static CardCamera m_instance;

    private Camera m_camera;
    private Transform m_cameraTransform;
	private ICameraProperties m_activeCamera;
	private bool m_isBlending;
	private bool m_usePlayerCamera;

    [SerializeField] private AttractCamera m_attractCamera;
    [SerializeField] private FixedCamera m_deckBuilderCamera;
    [SerializeField] private FixedCamera m_deckBuilderBuildCamera;
    [SerializeField] private FixedCamera m_deckBuilderFillCamera;
    [SerializeField] private FixedCamera m_mapCamera;
    [SerializeField] private FixedMovementCamera m_revealCamera;
    [SerializeField] private FixedCamera m_courtCamera;
    [SerializeField] private FixedCamera m_wheelCamera;
    [SerializeField] private FixedCamera m_pendulumCamera;
    [SerializeField] private FixedCamera m_diceCamera;
    [SerializeField] private FixedCamera m_diceSelectCamera;
    [SerializeField] private FixedCamera m_diceCardZoomCamera;
    [SerializeField] private FixedCamera m_challengeMapCamera;
    [SerializeField] private EnterCombatCamera m_enterCombatCamera;
    [SerializeField] private EnterCombatCamera m_enterCustomisationMapCamera;
    [SerializeField] private FixedCamera m_startCamera;
    [SerializeField] private FixedCamera m_exitCombatCamera;
    [SerializeField] private FixedCamera m_exitCustomisationMapCamera;
    [SerializeField] private GenericAnimatedCamera m_introCamera;
    [SerializeField] private GenericAnimatedCamera m_endlessIntroCamera;

    [SerializeField] private AnimatorProxy m_animator;

    [SerializeField] private string m_defaultColorProfile;

    /// <summary>
    /// Seeding the stack gives a later Remove a camera to fall back to, and gives
    /// UpdateCameraProperties a source before any Add.
    /// </summary>
    private void Awake()
	{
        m_instance = this;
        m_cameraStack.Add(StartCamera);
        m_activeCamera = StartCamera;
	}

	/// <summary>
	/// The transform that gets moved is the UI camera's parent, not the camera itself. If UI3D has
	/// no UI camera, both fields stay null and UpdateCameraProperties does nothing.
	/// </summary>
	private void Start()
	{
        UICamera uiCamera = UI3D.Instance.UICamera;
        if (uiCamera == null) return;
        m_camera = uiCamera.cachedCamera;
		m_cameraTransform = uiCamera.transform.parent;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    private void LateUpdate()
    {
        UpdateCameraProperties();
    }

    public void Add(ICameraProperties a_camera)
    {        
        Add(a_camera, m_easeDuration, 0.0f, false);
    }

    public void Add(ICameraProperties a_camera, float a_duration)
    {        
        Add(a_camera, a_duration, 0.0f, false);
    }

    /// <summary>
    /// A negative a_duration means m_easeDuration, and zero cuts straight to the camera. The blend
    /// starts from m_activeCamera, which after an interrupted blend is still that blend's
    /// CameraBlend.
    /// </summary>
    public void Add(ICameraProperties a_camera, float a_duration, float a_delay, bool a_useCameraEase = false)
    {        
        m_cameraStack.Add(a_camera);

        StopCurrentBlend();

        float duration = a_duration;
        if(duration < 0.0f)
            duration = m_easeDuration;

        StartCoroutine(Blend(m_activeCamera, a_camera, duration, m_easeType, a_delay, a_useCameraEase));
    }

    public void Add(ICameraProperties a_camera, float a_duration, float a_delay, Func<float, float, float, float, float> a_easeFunc)
    {        
        m_cameraStack.Add(a_camera);

        StopCurrentBlend();

        float duration = a_duration;
        if (duration < 0.0f)
            duration = m_easeDuration;

        StartCoroutine(Blend(m_activeCamera, a_camera, duration, a_delay, a_easeFunc));
    }

    public void Remove(ICameraProperties a_camera, float a_delay = 0.0f)
    {        
        Remove(a_camera, m_easeDuration, a_delay);
    }

    /// <summary>
    /// It blends only when a_camera is on top and something lies beneath it; otherwise the camera
    /// is just taken off the stack and the view is unchanged. Only the topmost occurrence is
    /// removed. A negative duration is passed on as is, which makes the switch instant.
    /// </summary>
    public void Remove(ICameraProperties a_camera, float a_duration, float a_delay = 0.0f)
    {        
        if(m_cameraStack.Count > 1 && m_cameraStack[m_cameraStack.Count - 1] == a_camera)
        {
            StopCurrentBlend();

            StartCoroutine(Blend(m_activeCamera, m_cameraStack[m_cameraStack.Count - 2], a_duration, m_easeType, a_delay, false));            
        }

        for(int i = m_cameraStack.Count - 1; i >= 0; --i)
        {
            if (m_cameraStack[i] == a_camera)
            {
                m_cameraStack.RemoveAt(i);
                break;
            }
        }
    }
    /// <summary>
    /// This also drops StartCamera. The active source is left as it is, and TopCamera returns null
    /// until the next Add.
    /// </summary>
    public void RemoveAll()
    {
        m_cameraStack.Clear();
    }

    /// <summary>
    /// With m_usePlayerCamera set, position and rotation follow PlayerCamera, but the field of view
    /// still comes from the active source.
    /// </summary>
    private void UpdateCameraProperties()
    {
        if(m_cameraTransform == null) return;
        if (m_usePlayerCamera)
        {
            m_cameraTransform.position = PlayerCamera.Instance.transform.position;
            m_cameraTransform.rotation = PlayerCamera.Instance.transform.rotation;
        }
        else
        {
            m_cameraTransform.position = m_activeCamera.Position;
            m_cameraTransform.rotation = m_activeCamera.Rotation;
        }

        m_camera.fieldOfView = m_activeCamera.FOV;
    }

    /// <summary>
    /// With a_useCameraEase, the target's own PositionEaseType replaces a_easeType. The inner blend
    /// is started on this component, so StopAllCoroutines halts it as well.
    /// </summary>
    private IEnumerator Blend(ICameraProperties a_from, ICameraProperties a_to, float a_duration, GoEaseType a_easeType, float a_delay, bool a_useCameraEase = false)
    {
        Func<float, float, float, float, float> ease = a_useCameraEase ? GoTweenUtils.easeFunctionForType(a_to.PositionEaseType) : GoTweenUtils.easeFunctionForType(a_easeType);
        
        yield return StartCoroutine(Blend(a_from, a_to, a_duration, a_delay, ease));
    }

	/// <summary>
	/// If the target is already active or a_duration is not positive, it goes straight to the final
	/// assignment, an instant cut. Otherwise the CameraBlend becomes the active source so
	/// LateUpdate reads its interpolated pose, and its steps are forwarded from here so stopping
	/// this coroutine stops the blend. m_isBlending is set only after the delay, so WaitForBlend
	/// called during the delay ends at once.
	/// </summary>
	private IEnumerator Blend(ICameraProperties a_from, ICameraProperties a_to, float a_duration, float a_delay, Func<float, float, float, float, float> a_easeFunc)
	{
        if (a_delay > 0.0f)
            yield return new WaitForSeconds(a_delay);

		if(m_activeCamera != a_to && a_duration > 0.0f)
		{
			CameraBlend blendCam = new CameraBlend();
            m_activeCamera = blendCam;

			m_isBlending = true;

			a_to.Refresh();
			
			IEnumerator blend = blendCam.Do(a_from, a_to, a_duration, a_easeFunc);
			while(blend.MoveNext())
				yield return blend.Current;
		}

        m_activeCamera = a_to;

		m_isBlending = false;
	}

    /// <summary>
    /// Delayed blends that haven't started yet are cancelled too. m_activeCamera keeps whatever it
    /// held, which may be a partly finished CameraBlend.
    /// </summary>
    public void StopCurrentBlend()
    {
        StopAllCoroutines();
        m_isBlending = false;
    }

    /// <summary>
    /// Yields one frame at a time while m_isBlending is set; it is meant to be yielded from another
    /// coroutine.
    /// </summary>
    public IEnumerator WaitForBlend()
    {
        while (m_isBlending)
            yield return null;
    }

    private List<ICameraProperties> m_cameraStack = new List<ICameraProperties>();
    [SerializeField] private float m_easeDuration = 0.5f;
    [SerializeField] private GoEaseType m_easeType = GoEaseType.SineInOut;
}
