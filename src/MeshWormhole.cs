/*
 * Drives a tunnel-style scene transition: a dedicated camera renders tinted cone meshes, drifting
 * coloured lights and a scatter of cards that orbit, sway and bob, while camera fades and audio
 * listener swaps hand picture and sound to and from the scene cameras. Setup stores the cards, an
 * optional featured card, the destination and a colour style, and SetStyle relies on the style
 * lookup that Awake builds. The coroutines TransitionUp, StartTransitionIn and StartTransitionOut
 * share flags that Update reads to move cards and lights each frame, and StartTransitionOut's
 * second card phase reuses the targets that StartTransitionIn built. DisplayPostWormholeMesh waits
 * on mWormholeAnimating, which StartTransitionOut clears last, before deactivating the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Cameras;
using Fentera.PostProcess;
using UnityEngine;

public class MeshWormhole : MonoBehaviour
{
    /// <summary>
    /// Chooses which camera the camera attachment is parented to in DisplayPreWormholeMesh and
    /// AttachCameraElement.
    /// </summary>
    public enum WormholeDestination
	{
		Combat,
		Customisation
	}

	public enum Direction
	{
		In,
		Out
	}

    /// <summary>
    /// CycleStyle steps through these by integer value and wraps at the member count, so values
    /// must stay contiguous from zero; when Dark is set, SetStyle swaps Default and Brimstone for
    /// their Dark members.
    /// </summary>
    public enum WormholeStyle
    {
        Default,
        Dark,
        Brimstone,
        DefaultDark,
        BrimstoneDark,
    }

    /// <summary>
    /// Static, so every wormhole shares it; it is true by default, which makes SetStyle pick the
    /// dark variants of Default and Brimstone.
    /// </summary>
    public static bool Dark = true;

	/// <summary>
	/// Member names double as sound event names, because GetSound falls back to ToString();
	/// renaming a member changes which sound plays unless a style overrides it.
	/// </summary>
	public enum AudioEffect
	{
		portal_arrive,
		enter_fade_cardtable,
		wormhole_fade_hide,
		wormhole_fade_show,
		scene_fade_hide,
		scene_fade_show,
		display_showcase,
		forward_loop_start,
		forward_loop_stop,
		backward_loop_start,
		backward_loop_stop,
		final_white_pulse
	}
	[Header("Audio")]
	[SerializeField] private EffectSet m_wormholeEffectSet;

	[Header("Style")]
	[SerializeField] private WormholeColours m_defaultColours;
	/// <summary>
	/// Each entry is keyed by its Style in InitialiseStyles; an entry whose Style is Default
	/// replaces m_defaultColours in the lookup.
	/// </summary>
	[SerializeField] private WormholeColours[] m_wormholeStyles;

    [System.Serializable]
    public struct WormholeSoundOverride
    {
        public AudioEffect Effect;
		public string Override;
    }

	/// <summary>
	/// One style's full look: mesh tints, gradients for the three camera-attached animators, the
	/// camera fade colour, an optional object shown only while the style is current, and per-effect
	/// sound renames.
	/// </summary>
	[System.Serializable]
	public struct WormholeColours
	{
		public WormholeStyle Style;
		public Gradient AttachmentRampUpValues;
		public Gradient AttachmentRampDownCombatValues;
		public Gradient AttachmentRampDownTableValues;
		public Color WormholeColour1;
		public Color WormholeColour2;
		public Color WormholeColour3;
		public Color WormholeColour4;
		public Color FadeColour;
		public GameObject UniqueElements;
        public WormholeSoundOverride[] SoundOverrides;

        /// <summary>
        /// Built on the first GetSound call and cached in this copy of the struct.
        /// </summary>
        private Dictionary<AudioEffect, string> mOverrides;
        public string GetSound(AudioEffect a_effect)
        {
            // Dictionary.Add throws if two overrides name the same effect, so each effect may
            // appear at most once in SoundOverrides.
            if (mOverrides == null)
            {
                mOverrides = new Dictionary<AudioEffect, string>();
                foreach (WormholeSoundOverride o in SoundOverrides)
                {
					mOverrides.Add(o.Effect, o.Override);
                }
            }

            string sound = a_effect.ToString();
            // TryGetValue overwrites sound even on a miss, which is why the miss path returns the
            // name again below.
            if (mOverrides.TryGetValue(a_effect, out sound))
            {
                return sound;
            }

			return a_effect.ToString();
        }
    }

	[Header("Components")]
	[SerializeField] private Model m_model;
	[SerializeField] private Camera m_camera;
	[SerializeField] private AudioListener m_cameraAudioListener;
	[SerializeField] private CameraFade m_cameraFade;
	[SerializeField] private CardContainer m_cardContainer;
	[SerializeField] private MeshWormholeSpeed m_meshWormholeSpeed;
	[SerializeField] private AnimatedProp m_featuredCardProp;
	[SerializeField] private float m_wormholeEnterFadeSpeed = 0.2f; //From black to inner white 
	[SerializeField] private float m_wormholeExitFadeSpeed = 1.5f; //From inner white to black
	/// <summary>
	/// Keeps DoLoop repeating and keeps DisplayFeatureCard from finishing.
	/// </summary>
	[SerializeField] private bool m_infiniteWormhole;

	/// <summary>
	/// Re-reads and reapplies styles every frame in Update so inspector edits show.
	/// </summary>
	[SerializeField] private bool m_applyColourEachFrame;

	[SerializeField] private Transform m_cameraAttach;
    [SerializeField] private RendererColorAnimator m_cameraAttachRampUp;
    [SerializeField] private RendererColorAnimator m_cameraAttachRampDownCombat;
    [SerializeField] private RendererColorAnimator m_cameraAttachRampDownTable;

	[SerializeField] private UVOffsetTween m_finalUVOffsetTween;

	[Header("Meshes")]
	[SerializeField] private MeshRenderer m_innerConeMesh;
	[SerializeField] private MeshRenderer m_outerMesh1;
	[SerializeField] private MeshRenderer m_outerMesh2;
	[SerializeField] private MeshRenderer m_whileScrollMesh;

    [Header("Lights")]
	[SerializeField] private Color[] m_lightColours;
	[SerializeField] private Transform m_lightTransform;
	[SerializeField] private float m_lightRadius = 0f;
	[SerializeField] private float m_lightSpeed = 0f;
	[SerializeField] private float m_lightDistance = 0f;

	[Header("Card Movement")]
	[SerializeField] private Transform m_lookPoint;

	/// <summary>
	/// Vertical gap InitTargets subtracts between consecutive cards; with the default, each placed
	/// card sits 150 to 350 units below the previous one.
	/// </summary>
	[SerializeField] private Vector2 m_distanceBetweenCardsRange = new Vector2(150, 350);
	[SerializeField] private Vector2 m_radiusRange;
	/// <summary>
	/// Scales the orbit's x and z separately in UpdateCards; the default (2, 1) stretches the
	/// circle into an ellipse twice as wide along x.
	/// </summary>
	[SerializeField] private Vector2 m_radiusMod = new Vector2(2, 1);
	[SerializeField] private Vector2 m_radiusAmountRange;
	[SerializeField] private Vector2 m_radiusSpeedRange;

	[SerializeField] private Vector2 m_initialHeightRange;

	[SerializeField] private Vector2 m_slideAmountRange;
	[SerializeField] private Vector2 m_slideSpeedRange;

	[SerializeField] private Vector2 m_bobAmountRange;
	[SerializeField] private Vector2 m_bobSpeedRange;

	/// <summary>
	/// AdjustValues adds these to each card's CurrentY rather than assigning them, so after both
	/// phases a card rests at its start height plus both values.
	/// </summary>
	[SerializeField] private float m_phase1Height;
	[SerializeField] private float m_phase2Height;

	/// <summary>
	/// Min and max seconds waited between one card and the next in AdjustValues; DoLoop pauses for
	/// the max plus five seconds.
	/// </summary>
	[SerializeField] private Vector2 m_timeCardArrive;
	[SerializeField] private Vector2 m_timeCardLeave;

	public CardContainer Container
	{
		get { return m_cardContainer; }
	}

    private List<Card> mCardList;
    private Card mFeatureCard;

    private List<CardTarget> mTargets;
    private List<Light> m_lights;

    private bool mAnimateCards;
    private bool mAnimateLights;
    private Direction mCurrentDirection;
    private WormholeDestination mWormholeDestination;
	private WormholeColours mCurrentWormholeColours;
	private Dictionary<WormholeStyle, WormholeColours> mWormholeColours;

	/// <summary>
	/// True from TransitionUp until the last frame of StartTransitionOut; DisplayPostWormholeMesh
	/// waits on it before deactivating the object.
	/// </summary>
	private bool mWormholeAnimating;

	private Coroutine mLoopCoroutine;

	void Awake()
	{
		// Hides the wormhole until something activates it; DisplayPostWormholeMesh deactivates it
		// again when a transition ends.
		gameObject.SetActive(false);

		m_cameraAttach.gameObject.SetActive(false);

		SetLights();
		CreateSoundEffects();
		// Must run before any SetStyle call, which reads the lookup it builds.
		InitialiseStyles();
	}

	void Update()
	{
        // InitialiseStyles resets the current colours to m_defaultColours first, so the Style
        // passed on here is the default set's Style.
        if (m_applyColourEachFrame)
		{
			InitialiseStyles();
			SetStyle(mCurrentWormholeColours.Style);
		}

        if (mAnimateCards)
        {
            UpdateCards();
        }

        if (mAnimateLights)
        {
            UpdateLights();
        }
    }

	/// <summary>
	/// Keys each serialized style by its Style field; on a duplicate key it logs an error and the
	/// later entry wins. It only assigns the current colours, without touching materials or
	/// UniqueElements, which ApplyColours handles.
	/// </summary>
	private void InitialiseStyles()
	{
		mWormholeColours = new Dictionary<WormholeStyle, WormholeColours>();
		mWormholeColours[WormholeStyle.Default] = m_defaultColours;
		for (var i = 0; i < m_wormholeStyles.Length; i++)
		{
			WormholeColours wolx = m_wormholeStyles[i];
			if (mWormholeColours.ContainsKey(wolx.Style))
			{
				Debug.LogError("Wormhole already contains style definition for " + wolx);
			}
			mWormholeColours[wolx.Style] = wolx;
		}

		mCurrentWormholeColours = m_defaultColours;
	}

    /// <summary>
    /// The list is stored by reference, so the Clear in StartTransitionOut also empties the
    /// caller's list.
    /// </summary>
    public void Setup(List<Card> a_cards, Card a_featureCard, WormholeDestination a_destination, WormholeStyle a_style = WormholeStyle.Default)
    {
        mWormholeDestination = a_destination;
        mCardList = a_cards;
        mFeatureCard = a_featureCard;

		SetStyle(a_style);
    }

    public void SetStyle(WormholeStyle a_style)
    {
        // Example: with Dark set, Setup(..., Brimstone) looks up BrimstoneDark; if no serialized
        // entry has that Style, the default colours are applied and a message is logged.
        if (Dark)
        {
            if (WormholeStyle.Default == a_style)
            {
                a_style = WormholeStyle.DefaultDark;
            }

            if (WormholeStyle.Brimstone == a_style)
            {
                a_style = WormholeStyle.BrimstoneDark;
            }
        }

		WormholeColours colours = m_defaultColours;
        if (!mWormholeColours.TryGetValue(a_style, out colours))
		{
			Debug.Log("Unable to find wormhole style with type " + a_style);
			colours = m_defaultColours;
		}


		ApplyColours(colours);
    }

	/// <summary>
	/// Writes tints into the mesh materials and gradients into the camera-attach animators, then
	/// swaps UniqueElements: the old style's object is turned off before the new one is turned on,
	/// so when two styles share one object it ends up active.
	/// </summary>
	private void ApplyColours(WormholeColours a_colours)
	{
		//Wormhole
		m_innerConeMesh.material.SetColor("_TintColor", a_colours.WormholeColour1);
		m_outerMesh1.material.SetColor("_TintColor", a_colours.WormholeColour2);
		m_outerMesh2.material.SetColor("_TintColor", a_colours.WormholeColour3);
		//WhileScroll
		m_whileScrollMesh.GetComponent<MaterialInstanceRef>().MaterialInstance.SetColor("_TintColor", a_colours.WormholeColour4);

		m_cameraAttachRampUp.SetGradient("_TintColor", a_colours.AttachmentRampUpValues);
		m_cameraAttachRampDownTable.SetGradient("_TintColor", a_colours.AttachmentRampDownTableValues);
		m_cameraAttachRampDownCombat.SetGradient("_TintColor", a_colours.AttachmentRampDownCombatValues);

		if (mCurrentWormholeColours.UniqueElements != null)
		{
			mCurrentWormholeColours.UniqueElements.SetActive(false);
		}

		mCurrentWormholeColours = a_colours;

		if (mCurrentWormholeColours.UniqueElements != null)
		{
			mCurrentWormholeColours.UniqueElements.SetActive(true);
		}
	}

	public void PlayerCameraCreated(PlayerCamera a_camera)
	{
		//Disable the player camera's listener while the wormhole camera's listener is active.
		if (m_cameraAudioListener.enabled)
		{
			a_camera.Listener.enabled = false;
		}
	}

	/// <summary>
	/// Brings the wormhole into view: starts direction audio, hides the final UV tween, decides
	/// whether lights fly, fades the caller's camera to the style's fade colour, then switches
	/// rendering and audio to the wormhole camera and fades its cover away.
	/// </summary>
	public IEnumerator TransitionUp(Direction a_direction, CameraFade a_currentCameraFade)
	{
		mWormholeAnimating = true;

		if (a_direction == Direction.In)
		{
			TriggerEffect(AudioEffect.portal_arrive);
			TriggerEffect(AudioEffect.enter_fade_cardtable);
			TriggerEffect(AudioEffect.forward_loop_start);
		}
		else
		{
			TriggerEffect(AudioEffect.scene_fade_show);
			TriggerEffect(AudioEffect.backward_loop_start);
		}

		m_finalUVOffsetTween.SnapHide();
		
		mCurrentDirection = a_direction;

        // Lights stay off only when going Out with both a non-empty card list and a featured card;
        // every other case shows them.
        if (a_direction == Direction.In || mCardList == null || mCardList.Count == 0 || mFeatureCard == null)
        {
            mAnimateLights = true;
			m_lightTransform.gameObject.SetActive(true);
		}
		else
		{
            mAnimateLights = false;
			m_lightTransform.gameObject.SetActive(false);
		}

		m_meshWormholeSpeed.SetDirection(a_direction);

		// Waits one frame after setting the speed direction before any fading begins.
		yield return null;

		// Going In fades the current camera over m_wormholeExitFadeSpeed (1.5 by default); going
		// Out uses m_wormholeEnterFadeSpeed (0.2).
		float animateSpeed = mCurrentDirection == Direction.In ? m_wormholeExitFadeSpeed : m_wormholeEnterFadeSpeed;

		if (mCurrentDirection == Direction.In)
		{
			MenuManager.Instance.LoadSpinner.SetAutoShow();
		}

		//Fade UI3D Camera
		if (a_currentCameraFade != null)
		{
			yield return UI3D.Instance.FadeCamera(a_currentCameraFade, mCurrentWormholeColours.FadeColour, animateSpeed);
		}

		//Fade the MeshWormhole camera back on again.
		m_cameraFade.FadeToColor(mCurrentWormholeColours.FadeColour, 0f);
		// The zero-time FadeToColor above snaps the wormhole camera to the fade colour before it
		// is enabled, so its first frame matches the faded scene camera.
		m_camera.enabled = true;
		ToggleAudioListener(true, a_currentCameraFade);
		m_cameraFade.FadeOut(m_wormholeExitFadeSpeed);
		TriggerEffect(AudioEffect.wormhole_fade_hide);

		while (m_cameraFade.IsFading)
		{
			yield return null;
		}

		// Unparents and hides the camera attachment that DisplayPreWormholeMesh may have fixed to
		// a scene camera.
		ReturnAttachMesh();
	}

	/// <summary>
	/// Arranges and scatters the cards, then starts phase 1 without waiting for it; this coroutine
	/// ends after one frame.
	/// </summary>
	public IEnumerator StartTransitionIn()
	{
		InitWormholeCards();
		mAnimateCards = true;

		StartCoroutine(AdjustValues(m_phase1Height, m_timeCardArrive, "wormhole_enter"));

		yield return null;
	}

	/// <summary>
	/// The order matters: the wormhole camera must be fully covered by the fade colour before it is
	/// disabled and the listener handed back, the target scene camera is set to the fade colour
	/// only after that, and mWormholeAnimating is cleared last so DisplayPostWormholeMesh can
	/// deactivate the object.
	/// </summary>
	public IEnumerator StartTransitionOut(CameraFade a_targetSceneCameraFade, bool a_unloadUnused = false)
	{
		MenuManager.Instance.LoadSpinner.SetAutoHide(false);
		yield return null;

		TriggerEffect(AudioEffect.final_white_pulse);

		m_finalUVOffsetTween.Show();

		//Then do the phase 2 of it, where they will all come out in a line
		if ((mCardList != null && mCardList.Count > 0) || mFeatureCard != null)
		{
			// Phase 2 passes scale 0, so UpdateCards shrinks each card as it rises, while the
			// featured card display is awaited.
			yield return new WaitForSeconds(1f);
			StartCoroutine(AdjustValues(m_phase2Height, m_timeCardLeave, "wormhole_exit", 0));
			yield return StartCoroutine(DisplayFeatureCard());
		}

		// Runs alongside this coroutine and keeps waiting until mWormholeAnimating is cleared at
		// the end here.
		StartCoroutine(DisplayPostWormholeMesh());

		//Fade in white on MeshWormhole camera
		m_cameraFade.FadeToColor(mCurrentWormholeColours.FadeColour, m_wormholeExitFadeSpeed);
		TriggerEffect(AudioEffect.wormhole_fade_show);
		while (m_cameraFade.IsFading)
		{
			yield return null;
		}

		m_camera.enabled = false;
		ToggleAudioListener(false, a_targetSceneCameraFade);

		if (mCurrentDirection == Direction.In)
		{
			TriggerEffect(AudioEffect.forward_loop_stop);
		}
		else
		{
			TriggerEffect(AudioEffect.backward_loop_stop);
		}

		//Reset the UI3D Camera *after* the scene change, so that it doesn't fade into another scene. 
		if (a_targetSceneCameraFade != null)
		{
			a_targetSceneCameraFade.FadeToColor(mCurrentWormholeColours.FadeColour);
		}

		// When requested, waits for the asset unload before the garbage collection below.
		if (a_unloadUnused)
		{
			yield return Resources.UnloadUnusedAssets();
		}

		Fentera.GC.GarbageCollectionManager.InvokeGarbageCollector();

		TriggerEffect(AudioEffect.scene_fade_show);
		if (a_targetSceneCameraFade != null)
		{
			StartCoroutine(UI3D.Instance.ResetCameraFade(a_targetSceneCameraFade, m_wormholeExitFadeSpeed));
		}

		// Stops card motion and releases the featured card after resetting its local rotation; it
		// stays parented to m_featuredCardProp.
		mAnimateCards = false;

		if (mFeatureCard != null)
		{
			mFeatureCard.transform.localRotation = Quaternion.identity;
			mFeatureCard = null;
		}

		if (mCardList != null)
		{
			mCardList.Clear();
		}

		//Give a frame for the effects to finish
		yield return null;

		mWormholeAnimating = false;
	}

	/// <summary>
	/// Fixes the ramp-up attachment to the destination camera: the combat camera gets it at 100x
	/// scale and the player camera at 1x. The coroutine ends after the ramp-up animator's
	/// AnimationTime.
	/// </summary>
	public IEnumerator DisplayPreWormholeMesh()
	{
		m_cameraAttachRampUp.enabled = true;

		m_cameraAttachRampDownCombat.enabled = false;
		m_cameraAttachRampDownTable.enabled = false;

		m_cameraAttach.gameObject.SetActive(true);

		if (mWormholeDestination == WormholeDestination.Combat)
		{
			m_cameraAttach.transform.SetParent(UI3D.Instance.CombatCamera.transform, false);
			m_cameraAttach.transform.localScale = new Vector3(100, 100, 100);
		}
		else
		{
			m_cameraAttach.transform.SetParent(PlayerCamera.Instance.transform, false);
			m_cameraAttach.transform.localScale = new Vector3(1, 1, 1);
		}

		m_cameraAttach.GetComponentInChildren<UVScroller>().Speed = new Vector2(0.1f, 0.3f);

		m_cameraAttach.transform.localPosition = Vector3.zero;
		m_cameraAttach.transform.localRotation = Quaternion.identity;

		yield return new WaitForSeconds(m_cameraAttachRampUp.AnimationTime);
	}

	/// <summary>
	/// Parents the attachment back to this object, keeping its local transform values.
	/// </summary>
	private void ReturnAttachMesh()
	{
		m_cameraAttach.gameObject.SetActive(false);
		m_cameraAttach.transform.SetParent(transform, false);
	}

    /// <summary>
    /// True unless the active game state is entering a level or customisation; in those two cases
    /// DisplayPostWormholeMesh uses the combat ramp-down.
    /// </summary>
    private bool IsCardTable()
    {
        bool isCardTable = true;
        if (Game.Instance.ActiveGameState is GameState_Level_In || Game.Instance.ActiveGameState is GameState_Customisation_In)
        {
            isCardTable = false;
        }

        return isCardTable;
    }

	/// <summary>
	/// Parents the attachment to the camera the destination and direction call for: Combat In uses
	/// the combat camera, Customisation In the player camera at 1x, and any Out the UI camera at
	/// 100x. It takes its new parent's layer recursively, and its V scroll speed is negative going
	/// In and positive going Out.
	/// </summary>
	public void AttachCameraElement()
    {
        m_cameraAttach.gameObject.SetActive(true);

        if (mWormholeDestination == WormholeDestination.Combat)
        {
            m_cameraAttach.transform.SetParent(mCurrentDirection == Direction.In ? UI3D.Instance.CombatCamera.transform : UI3D.Instance.UICamera.transform, false);
            m_cameraAttach.transform.localScale = new Vector3(100, 100, 100);
        }
        else
        {
            if (mCurrentDirection == Direction.In)
			{
                m_cameraAttach.transform.SetParent(PlayerCamera.Instance.transform, false);
                m_cameraAttach.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
                m_cameraAttach.transform.SetParent(UI3D.Instance.UICamera.transform, false);
                m_cameraAttach.transform.localScale = new Vector3(100, 100, 100);
            }
        }

        ObjectUtils.SetLayerRecursively(m_cameraAttach.gameObject, m_cameraAttach.transform.parent.gameObject.layer);
		m_cameraAttach.GetComponentInChildren<UVScroller>().Speed = new Vector2(0.05f, mCurrentDirection == Direction.In ? -0.1f : 0.1f);

		m_cameraAttach.transform.localPosition = Vector3.zero;
		m_cameraAttach.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Enables the ramp-down that IsCardTable picks, waits the combat ramp-down's AnimationTime
	/// plus one second whichever one plays, then waits for mWormholeAnimating to clear.
	/// Deactivating the GameObject ends every coroutine on this behaviour, this one included.
	/// </summary>
	public IEnumerator DisplayPostWormholeMesh()
	{
        bool isCardTable = IsCardTable();
        m_cameraAttachRampUp.enabled = false;
        m_cameraAttachRampDownCombat.enabled = !isCardTable;
        m_cameraAttachRampDownTable.enabled = isCardTable;

        AttachCameraElement();

		yield return new WaitForSeconds(m_cameraAttachRampDownCombat.AnimationTime + 1f);

		while (mWormholeAnimating)
        {
			//Deactive card hole from view when we have finished playing the other animations
			yield return null;
		}
		
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Lays each card out in the container with zero duration, then InitTargets sets local
	/// positions for all but encounter and featured cards.
	/// </summary>
	private void InitWormholeCards()
	{
		if (mCardList != null && mCardList.Count > 0)
		{
			for (int i = 0; i < mCardList.Count; i++)
			{
				Card card = mCardList[i];
                CardContainer.ArrangeData data = new CardContainer.ArrangeData
                {
                    Card = card,
                    Cards = mCardList,
                    Parent = Container.transform,
                    Layout = Container.Layout,
                    Duration = 0,
                };
                CardContainer.ArrangeCard(data);
			}
		}

		InitTargets();
	}

	/// <summary>
	/// Builds a descending scatter of orbit targets: starting at the top of m_initialHeightRange,
	/// each card is placed 90 to 270 degrees around from the last and lower by a random gap.
	/// Example: a previous angle of 30 degrees plus 180 gives 210; with radius 5 the card sits at x
	/// = 5 cos 210 ≈ -4.33, z = 5 sin 210 = -2.5. Encounter cards and the featured card get no
	/// target, so UpdateCards never moves them.
	/// </summary>
	[ContextMenu("Refresh")]
	private void InitTargets()
	{
		mTargets = new List<CardTarget>();
		float currentAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
		float currentHeight = m_initialHeightRange.y;

		for (int i = 0; mCardList != null && i < mCardList.Count; i++)
		{
			var card = mCardList[i];

			//Each entry should have a speed, etc.
			if (card is EncounterCard || card == mFeatureCard)
			{
                continue;
			}

			Vector3 targetPosition = Vector3.zero;
			float radius = UnityEngine.Random.Range(m_radiusRange.x, m_radiusRange.y);
			float angle = currentAngle + UnityEngine.Random.Range(90f, 270f) * Mathf.Deg2Rad;

			targetPosition.y = currentHeight;
			// The gap is subtracted after this card's height is used, so the first card sits
			// exactly at m_initialHeightRange.y.
			currentHeight -= GetRandom(m_distanceBetweenCardsRange);
			currentAngle = angle;
			targetPosition.x = radius * Mathf.Cos(angle);
			targetPosition.z = radius * Mathf.Sin(angle);


			mTargets.Add(new CardTarget
			{
				CardTransform = card.transform,
				Target = targetPosition,
				Angle = angle,
				Radius = radius,
				RadiusAmount = GetRandom(m_radiusAmountRange),
				RadiusSpeed = GetRandom(m_radiusSpeedRange),
				CurrentY = targetPosition.y,
				CurrentScale = 1,
				SlideSpeed = GetRandom(m_slideSpeedRange),
				SlideAmount = GetRandom(m_slideAmountRange),
				BobSpeed = GetRandom(m_bobSpeedRange),
				BobAmount = GetRandom(m_bobAmountRange)
			});

			// Cards start at their target instead of gliding there from the arranged layout.
			card.transform.localPosition = targetPosition;
		}

		if (mFeatureCard != null)
		{
			m_featuredCardProp.PlayAnimation("FeatureCardIdle");
		}
	}

	private float GetRandom(Vector2 a_values)
	{
		return UnityEngine.Random.Range(a_values.x, a_values.y);
	}

	/// <summary>
	/// Context-menu shortcuts that run each phase on the current targets.
	/// </summary>
	[ContextMenu("Phase 1")]
	private void Phase1()
	{
		StartCoroutine(AdjustValues(m_phase1Height, m_timeCardArrive));
	}

	[ContextMenu("Phase 2")]
	private void Phase2()
	{
		StartCoroutine(AdjustValues(m_phase2Height, m_timeCardLeave));
	}

	/// <summary>
	/// Walks the targets one by one: offsets CurrentY by a_target, optionally sets the scale goal,
	/// fires the per-card effect, then waits a random delay from a_delay before the next card, so
	/// cards move in a staggered line. A scale of -1 leaves CurrentScale untouched, and mTargets
	/// must already exist.
	/// </summary>
	private IEnumerator AdjustValues(float a_target, Vector2 a_delay, string a_effect = "", float a_scale = -1)
	{
		for (int i = 0; i < mTargets.Count; i++)
		{
			CardTarget target = mTargets[i];
			target.CurrentY += a_target;
			if (a_scale != -1)
			{
				target.CurrentScale = a_scale;
			}

            // CardTarget is a struct, so the edited copy must be stored back or the change is
            // lost.
            mTargets[i] = target;

			if (!string.IsNullOrEmpty(a_effect))
			{
				target.CardTransform.GetComponent<Card>().TriggerEffect(a_effect);
			}

			yield return new WaitForSeconds(GetRandom(a_delay));
		}
	}

	//Each Card has a radius component, a speed component, and a rotation that is sin wave with a speed and amount.
	private void UpdateCards()
	{
		// Adding the index to the time puts each card at a different point of its sine waves, so
		// cards do not sway in step.
		for (var i = 0; i < mTargets.Count; i++)
		{
			CardTarget target = mTargets[i];
            float sin = Mathf.Sin((Time.realtimeSinceStartup + i) * target.SlideSpeed);
            float rotation = sin * target.SlideAmount;
			float angle = target.Angle + rotation;

            float radius = target.Radius + Mathf.Sin((Time.realtimeSinceStartup + i) * target.RadiusSpeed) * target.RadiusAmount;
			target.Target.x = radius * m_radiusMod.x * Mathf.Cos(angle);
			target.Target.z = radius * m_radiusMod.y * Mathf.Sin(angle);

			target.Target.y = target.CurrentY + Mathf.Sin((Time.realtimeSinceStartup + i) * target.BobSpeed) * target.BobAmount;

			// Using deltaTime as the lerp factor closes that fraction of the remaining gap each
			// frame, about a sixtieth at 60 fps, giving an eased approach; the sine inputs use
			// realtimeSinceStartup, which timeScale does not affect.
			Vector3 pos = Vector3.Lerp(target.CardTransform.localPosition, target.Target, Time.deltaTime);
			float size = target.CurrentScale;
			// The scale goal is approached only when it differs, as after phase 2 sets 0.
			if (target.CardTransform.localScale.x != size)
            {
                target.CardTransform.localScale = Vector3.Lerp(target.CardTransform.localScale, new Vector3(size, size, size), Time.deltaTime);
			}
			target.CardTransform.localPosition = pos;
			// Each card turns to face m_lookPoint in world space every frame.
			Quaternion rotate = Quaternion.LookRotation(m_lookPoint.transform.position - target.CardTransform.position);
			target.CardTransform.rotation = rotate;

			mTargets[i] = target;
		}
	}

	[ContextMenu("Do Loop")]
	private void PerformLoop()
	{
		mLoopCoroutine = StartCoroutine(DoLoop());
	}

	/// <summary>
	/// Loop started from the Do Loop context menu that replays both phases with long pauses; it
	/// repeats only while m_infiniteWormhole is set.
	/// </summary>
	private IEnumerator DoLoop()
	{
		while (true)
		{
			yield return null;
			InitTargets();
			yield return new WaitForSeconds(2f);
			Phase1();
			yield return new WaitForSeconds(m_timeCardArrive.y + 5f);
			Phase2();
			yield return StartCoroutine(DisplayFeatureCard());
			yield return new WaitForSeconds(m_timeCardLeave.y + 5f);
			yield return null;

			if (!m_infiniteWormhole)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Stops only the loop; phase and feature-card coroutines it already started keep running.
	/// </summary>
	[ContextMenu("Stop Loop")]
	private void StopLoop()
	{
		if (mLoopCoroutine != null)
		{
			StopCoroutine(mLoopCoroutine);
			mLoopCoroutine = null;
		}
	}

	/// <summary>
	/// Reparents the featured card to the prop, plays the prop's intro and waits until the
	/// animation helper reports completion. While m_infiniteWormhole is set this never finishes, so
	/// anything yielding on it waits too.
	/// </summary>
	private IEnumerator DisplayFeatureCard()
	{
		if (mFeatureCard != null)
		{
			TriggerEffect(AudioEffect.display_showcase);

			mFeatureCard.transform.SetParent(m_featuredCardProp.transform, false);
			mFeatureCard.transform.localPosition = Vector3.zero;
			mFeatureCard.transform.localRotation = Quaternion.identity;

			m_featuredCardProp.TriggerEffect("FeatureCardIn");

			AnimatedProp.AnimationMecanimHelper helper = m_featuredCardProp.PlayAnimation("FeatureCardIn");

			while (!helper.Completed) yield return null;
		}

		while (m_infiniteWormhole)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits a_delay seconds, then for a_time seconds pushes a fade value to CardTemplate's global
	/// wormhole fade each frame; a zero a_time skips that loop.
	/// </summary>
	private IEnumerator FadeFeatureCard(float a_time, float a_delay)
	{
		float currentTime = 0;
		float fade = 0;
		while (currentTime < a_delay)
		{
			currentTime += Time.deltaTime;
			yield return null;
		}

		currentTime = 0;
		fade = 1;

		while (currentTime < a_time)
		{
			fade = Mathf.Lerp(fade, 1, currentTime / a_time);

			CardTemplate.SetGlobalWormholeFade(fade);

			currentTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Gives audio to one side: the wormhole listener gets a_enable and the scene listener the
	/// opposite. The scene listener is the one on the target camera fade's object, or the player
	/// camera's when that is missing.
	/// </summary>
	public void ToggleAudioListener(bool a_enable, CameraFade a_targetCamera)
	{
		AudioListener audioListener = a_targetCamera != null ? a_targetCamera.GetComponent<AudioListener>() : null;
		if (audioListener == null && PlayerCamera.Instance != null)
		{
			audioListener = PlayerCamera.Instance.Listener;
		}

		m_cameraAudioListener.enabled = a_enable;

		if( audioListener != null )
			audioListener.enabled = !a_enable;
	}

	/// <summary>
	/// Prepares the effect set once from Awake; TriggerEffect plays through this set.
	/// </summary>
	private void CreateSoundEffects()
	{
		if (m_wormholeEffectSet != null)
		{
			m_wormholeEffectSet.Init();
		}
	}

	/// <summary>
	/// Instantiates the prefab as an inactive child only while the target slot is empty, so
	/// repeated calls keep the first instance.
	/// </summary>
	private void CreateSoundEffect(SoundEffectController a_controllerPrefab, ref SoundEffectController a_target)
	{
		if (a_controllerPrefab != null && a_target == null)
		{
			GameObject soundObject = Instantiate(a_controllerPrefab.gameObject, transform);
			a_target = soundObject.GetComponent<SoundEffectController>();
			a_target.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Resolves the event name through the current style's overrides, so switching style can change
	/// the sound for the same effect.
	/// </summary>
	public void TriggerEffect(AudioEffect a_effect)
	{
		string sound = mCurrentWormholeColours.GetSound(a_effect);
		m_wormholeEffectSet.Trigger(sound, m_model, null);
	}

	private void SetLights()
	{
        m_lights = new List<Light>(m_lightTransform.GetComponentsInChildren<Light>());

        for (int i = 0; i < m_lights.Count; i++)
		{
            Light light = m_lights[i];
            ResetLight(light);
        }
    }

	/// <summary>
	/// Puts the light at a random point on a circle of m_lightRadius in the local XY plane, at a
	/// random depth from 0 to half m_lightDistance, with a random colour; the integer Range
	/// excludes its max, so the index stays below Length.
	/// </summary>
	private void ResetLight(Light a_light)
	{
        float rotation = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector3 position = Vector3.zero;
        position.x = m_lightRadius * Mathf.Cos(rotation);
        position.y = m_lightRadius * Mathf.Sin(rotation);
        position.z = UnityEngine.Random.Range(0f, m_lightDistance / 2f);
        a_light.color = m_lightColours[UnityEngine.Random.Range(0, m_lightColours.Length)];
		a_light.transform.localPosition = position;
    }

    /// <summary>
    /// Lights slide toward negative z at m_lightSpeed units per second and respawn once they are
    /// m_lightDistance from z = 0. Example: distance 100 and speed 50 give a spawn depth of 0 to 50
    /// and 2 to 3 seconds of travel to -100. With the default distance 0 every light resets each
    /// frame.
    /// </summary>
    private void UpdateLights()
    {
        for (int i = 0; i < m_lights.Count; i++)
		{
            Light light = m_lights[i];
            if (Mathf.Abs(light.transform.localPosition.z) >= m_lightDistance)
            {
                ResetLight(light);
            }

			light.transform.localPosition -= new Vector3(0, 0, Time.deltaTime * m_lightSpeed);
        }
    }

	/// <summary>
	/// Steps to the enum value after the current colours' Style, wrapping past the last. Example:
	/// with Dark set and a DefaultDark entry present, the current Style is DefaultDark (3), so the
	/// next is BrimstoneDark (4); from 4 the value wraps to Default (0), which Dark maps back to
	/// DefaultDark.
	/// </summary>
	[ContextMenu("Cycle Style")]
	private void CycleStyle()
	{
		WormholeStyle current = mCurrentWormholeColours.Style;
		Array values = Enum.GetValues(typeof(WormholeStyle));
		int next = (int)current + 1;
		if (next >= values.Length)
		{
			next = 0;
		}

		Debug.Log("Switching to " + (WormholeStyle)next);

		InitialiseStyles();
		SetStyle((WormholeStyle)next);
	}

    /// <summary>
    /// Per-card orbit state: Angle and Radius are the base orbit, the Amount and Speed pairs drive
    /// the radial sway, slide and bob, CurrentY and CurrentScale are the goals that AdjustValues
    /// changes, and UpdateCards rewrites Target every frame.
    /// </summary>
    private struct CardTarget
    {
        public Vector3 Target;
		public Transform CardTransform;
		public float Angle;
		public float Radius;
		public float RadiusAmount;
		public float RadiusSpeed;
		public float CurrentY;
		public float CurrentScale;

		public float SlideAmount;
		public float SlideSpeed;

		public float BobAmount;
		public float BobSpeed;
	}
}
