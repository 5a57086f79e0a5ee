/*
 * Drives the card dealer prop's named animations and a set of optional cosmetic extras
 * (environment material swap, disco ball, shades, one of five hats, and two one-shot gestures).
 * Each extra is a static bool property, so its on/off state outlives any single dealer object.
 * When a flag changes, the current instance plays an animated show or hide through its own
 * coroutine. When a new dealer wakes, it re-applies every flag that is on with "snap" versions
 * that skip the transition. Every timed transition is measured with Time.realtimeSinceStartup, so
 * each runs at wall-clock speed regardless of Time.timeScale.
 */
using System.Collections;
using Sapphire.PostProcess;
using UnityEngine;

public class Dealer : AnimatedProp
{
	/// <summary>
	/// Members carry implicit values 0, 1, 2, …, which AnimationNames relies on: the int value
	/// indexes the GetNames array, so the member's name is the string passed to PlayAnimation. For
	/// example, CardsToTable (value 2) plays "CardsToTable". Renaming a member changes the
	/// animation that gets requested.
	/// </summary>
	public enum Animation
	{
		Idle,
		Attract,
		CardsToTable,
		CardsDealtOffscreen,
		CardsDealtRow1,
		CardsDealtRow2,
		CardsDealtRow3,
		CardsDealtDeck1,
		CardsDealtDeck2,
		CardsDealtDeck3,
		CardsDealtMap,
		CardsWipe,
		CardsDealtToTorus,
		CardsTorusToDecks,
		CardsTorusToDecksQuick,
		DealWaitForChallengeToken,
		ChallengeTokenToTable,
		CourtCardToCase,
		SelectEncounter,
		RevealCourtCard,
        Unused1,
        Unused2,
        Unused3,
        Unused4,
        DeckChangesStart,
        DeckChangesNext,
        DeckChangesEnd,
        DeckChangesEndToIdle,
        RevealTokens,
        GiveTokens,
        ReclaimChallengeTokens,
        RaiseChallengeTokens,
        LowerChallengeTokens,
        TransferTokens,
        ActivateTokens,
        Intro,
        UpgradeDagger,
        UpgradeGoblet,
        UpgradePentacle,
        UpgradeWand,
        WheelDrawCards,
        WheelToSpread,
        WheelSpread,
        WheelFlick,
        CombatIntro,
        CombatOutro,
        GenderCardSelection,
        GenderCardSelectionComplete,
        DealStart,
        DealTamper,
        DealTamperEnd,
        DealLandCards,
        DealDisplayToken,
        DealEnd,
        EndlessIntro
    }

	/// <summary>
	/// Pairs one renderer with the material slots it overrides. Renderer.sharedMaterials returns a
	/// copy of the array, so both Apply and Revert edit that copy and then assign it back; writing
	/// into the getter's array alone would change nothing.
	/// </summary>
	[System.Serializable]
	public class TwitchMaterials
	{
		[SerializeField]
		private Renderer m_renderer;
		[SerializeField]
		private TwitchMaterial[] m_materials;

		public void Apply()
		{
			Material[] sharedMaterials = m_renderer.sharedMaterials;
			foreach (var material in m_materials)
			{
				material.Apply(sharedMaterials);
			}
			m_renderer.sharedMaterials = sharedMaterials;
		}

		public void Revert()
		{
			Material[] sharedMaterials = m_renderer.sharedMaterials;
			foreach (var material in m_materials)
			{
				material.Revert(sharedMaterials);
			}
			m_renderer.sharedMaterials = sharedMaterials;
		}
	}

	/// <summary>
	/// One material slot override. m_index must be a valid index into the renderer's material
	/// array, or Apply and Revert throw.
	/// </summary>
	[System.Serializable]
	public class TwitchMaterial
	{
		[SerializeField]
		private int m_index;
		[SerializeField]
		private Material m_normal;
		[SerializeField]
		private Material m_twitch;

		public void Apply(Material[] a_materials)
		{
			a_materials[m_index] = m_twitch;
		}

		public void Revert(Material[] a_materials)
		{
			a_materials[m_index] = m_normal;
		}
	}

	/// <summary>
	/// Curve is sampled at normalized time 0..1 across Duration seconds, and the result is scaled
	/// by Intensity to give the overlay contribution.
	/// </summary>
	[System.Serializable]
	public class TwitchOverlay
	{
		public Texture2D Texture;
		public AnimationCurve Curve;
		public float Intensity;
		public float Duration;
	}

	/// <summary>
	/// Applied together by SnapShowTwitchEnvironment and reverted together by
	/// HideTwitchEnvironment.
	/// </summary>
	[SerializeField]
	private TwitchMaterials[] m_twitchEnvironmentMaterials;
	/// <summary>
	/// Normalized point in the overlay animation at which the materials swap. With Duration 1 and
	/// the default 0.2, the swap happens about 0.2 s in.
	/// </summary>
	[SerializeField]
	[Range(0f, 1f)]
	private float m_twitchEnvironmentSwitchTime = 0.2f;
	[SerializeField]
	private TwitchOverlay m_twitchEnvironmentSwitchOverlay;

	[SerializeField]
	private Transform m_twitchDiscoBallModelOn;
	[SerializeField]
	private Transform m_twitchDiscoBallModelOff;
	/// <summary>
	/// Vertical offset above the resting position where a disco ball model parks while hidden and
	/// where it starts or ends its slide.
	/// </summary>
	[SerializeField]
	private float m_twitchDiscoBallOffHeight = 5f;
	/// <summary>
	/// Applied twice per transition (outgoing model up, then incoming model down), so the default 2
	/// gives about 4 s in total.
	/// </summary>
	[SerializeField]
	private float m_twitchDiscoBallLerpDuration = 2f;

	[SerializeField]
	private Transform m_twitchShadesPrefab;
	/// <summary>
	/// Node names are passed to Model.FindAttachNode. The lerp node is the start pose and the
	/// attach node is the final parent.
	/// </summary>
	[SerializeField]
	private string m_twitchShadesAttachNode = "twitch_shades_attach";
	[SerializeField]
	private string m_twitchShadesLerpNode = "twitch_shades_lerp";
	[SerializeField]
	private float m_twitchShadesLerpDuration = 3f;

	/// <summary>
	/// Asset bundle keys, loaded asynchronously by DoShowTwitchHat and synchronously by
	/// SnapShowTwitchHat.
	/// </summary>
	[SerializeField]
	[AssetBundleLink(typeof(GameObject), "shared_twitch", false)]
	private string m_twitchTophatRef;
	[SerializeField]
	[AssetBundleLink(typeof(GameObject), "shared_twitch", false)]
	private string m_twitchTallHatRef;
	[SerializeField]
	[AssetBundleLink(typeof(GameObject), "shared_twitch", false)]
	private string m_twitchTricornHatRef;
	[SerializeField]
	[AssetBundleLink(typeof(GameObject), "shared_twitch", false)]
	private string m_twitchBycoketHatRef;
	[SerializeField]
	[AssetBundleLink(typeof(GameObject), "shared_twitch", false)]
	private string m_twitchCrownHatRef;
	[SerializeField]
	private string m_twitchHatAttachNode = "twitch_hat_attach";
	[SerializeField]
	private string m_twitchHatLerpNode = "twitch_hat_lerp";
	[SerializeField]
	private float m_twitchHatLerpDuration = 1f;

	/// <summary>
	/// Animation names passed to PlayAnimation once the dealer is back in its Idle sub-tag.
	/// </summary>
	[SerializeField]
	private string m_twitchFacepalmAnimation = "Twitch_Facepalm";
	[SerializeField]
	private string m_twitchWatchingAnimation = "Twitch_Watching";

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Static setters only start visuals while it is
	/// non-null; otherwise the flag is stored for the next Awake.
	/// </summary>
	private static Dealer m_instance;
	public static Dealer Instance { get { return m_instance; } }

	private static string[] m_animationNames;
	public static string[] AnimationNames
	{
		get
		{
			// Filled lazily on first use and reused afterwards.
			if (m_animationNames == null || m_animationNames.Length == 0)
				m_animationNames = System.Enum.GetNames(typeof(Animation));
			return m_animationNames;
		}
	}

	private static bool m_twitchEnvironmentOn;
	/// <summary>
	/// Setting the same value again does nothing. While no dealer exists, the value is only
	/// remembered.
	/// </summary>
	public static bool TwitchEnvironmentOn
	{
		get { return m_twitchEnvironmentOn; }
		set
		{
			if (m_twitchEnvironmentOn != value)
			{
				m_twitchEnvironmentOn = value;
				if (m_instance)
				{
					if (m_twitchEnvironmentOn)
						m_instance.ShowTwitchEnvironment();
					else
						m_instance.HideTwitchEnvironment();
				}
			}
		}
	}
	/// <summary>
	/// Non-null only while DoShowTwitchEnvironment runs; HideTwitchEnvironment uses this to know
	/// whether the overlay is still active.
	/// </summary>
	private Coroutine m_twitchEnvironmentCoroutine;

	private static bool m_twitchDiscoBallOn;
	public static bool TwitchDiscoBallOn
	{
		get { return m_twitchDiscoBallOn; }
		set
		{
			if (m_twitchDiscoBallOn != value)
			{
				m_twitchDiscoBallOn = value;
				if (m_instance)
				{
					if (m_twitchDiscoBallOn)
						m_instance.ShowTwitchDiscoBall();
					else
						m_instance.HideTwitchDiscoBall();
				}
			}
		}
	}
	private Coroutine m_twitchDiscoBallCoroutine;
	/// <summary>
	/// Resting world position of the disco ball, captured in Awake from the off model before any
	/// move.
	/// </summary>
	private Vector3 m_twitchDiscoBallPosition;

	private static bool m_twitchShadesOn;
	public static bool TwitchShadesOn
	{
		get { return m_twitchShadesOn; }
		set
		{
			if (m_twitchShadesOn != value)
			{
				m_twitchShadesOn = value;
				if (m_instance)
				{
					if (m_twitchShadesOn)
						m_instance.ShowTwitchShades();
					else
						m_instance.HideTwitchShades();
				}
			}
		}
	}
	private Transform m_twitchShades;
	private Coroutine m_twitchShadesCoroutine;

	private static bool m_twitchTophatOn;
	/// <summary>
	/// The five hat setters keep at most one hat flag true: each one clears the other four, removes
	/// any current hat, and shows its own hat only when set to true. Setting the active hat to
	/// false therefore leaves no hat.
	/// </summary>
	public static bool TwitchTophatOn
	{
		get { return m_twitchTophatOn; }
		set
		{
			if (m_twitchTophatOn != value)
			{
				m_twitchTophatOn = value;
				m_twitchTallHatOn = false;
				m_twitchTricornHatOn = false;
				m_twitchBycoketHatOn = false;
				m_twitchCrownHatOn = false;
				if (m_instance)
				{
					m_instance.HideTwitchHat();
					if (m_twitchTophatOn)
						m_instance.ShowTwitchHat(m_instance.m_twitchTophatRef);
				}
			}
		}
	}
	private static bool m_twitchTallHatOn;
	public static bool TwitchTallHatOn
	{
		get { return m_twitchTallHatOn; }
		set
		{
			if (m_twitchTallHatOn != value)
			{
				m_twitchTophatOn = false;
				m_twitchTallHatOn = value;
				m_twitchTricornHatOn = false;
				m_twitchBycoketHatOn = false;
				m_twitchCrownHatOn = false;
				if (m_instance)
				{
					m_instance.HideTwitchHat();
					if (m_twitchTallHatOn)
						m_instance.ShowTwitchHat(m_instance.m_twitchTallHatRef);
				}
			}
		}
	}
	private static bool m_twitchTricornHatOn;
	public static bool TwitchTricornHatOn
	{
		get { return m_twitchTricornHatOn; }
		set
		{
			if (m_twitchTricornHatOn != value)
			{
				m_twitchTophatOn = false;
				m_twitchTallHatOn = false;
				m_twitchTricornHatOn = value;
				m_twitchBycoketHatOn = false;
				m_twitchCrownHatOn = false;
				if (m_instance)
				{
					m_instance.HideTwitchHat();
					if (m_twitchTricornHatOn)
						m_instance.ShowTwitchHat(m_instance.m_twitchTricornHatRef);
				}
			}
		}
	}
	private static bool m_twitchBycoketHatOn;
	public static bool TwitchBycoketHatOn
	{
		get { return m_twitchBycoketHatOn; }
		set
		{
			if (m_twitchBycoketHatOn != value)
			{
				m_twitchTophatOn = false;
				m_twitchTallHatOn = false;
				m_twitchTricornHatOn = false;
				m_twitchBycoketHatOn = value;
				m_twitchCrownHatOn = false;
				if (m_instance)
				{
					m_instance.HideTwitchHat();
					if (m_twitchBycoketHatOn)
						m_instance.ShowTwitchHat(m_instance.m_twitchBycoketHatRef);
				}
			}
		}
	}
	private static bool m_twitchCrownHatOn;
	public static bool TwitchCrownHatOn
	{
		get { return m_twitchCrownHatOn; }
		set
		{
			if (m_twitchCrownHatOn != value)
			{
				m_twitchTophatOn = false;
				m_twitchTallHatOn = false;
				m_twitchTricornHatOn = false;
				m_twitchBycoketHatOn = false;
				m_twitchCrownHatOn = value;
				if (m_instance)
				{
					m_instance.HideTwitchHat();
					if (m_twitchCrownHatOn)
						m_instance.ShowTwitchHat(m_instance.m_twitchCrownHatRef);
				}
			}
		}
	}
	private Transform m_twitchHat;
	private Coroutine m_twitchHatCoroutine;

	private static bool m_twitchFacepalm;
	/// <summary>
	/// Only a change to true has an effect: it queues the gesture, and the callback resets the flag
	/// to false, so it can be set true again to replay.
	/// </summary>
	public static bool TwitchFacepalm
	{
		get { return m_twitchFacepalm; }
		set
		{
			if (m_twitchFacepalm != value)
			{
				m_twitchFacepalm = value;
				if (m_instance && m_twitchFacepalm)
					m_instance.ShowTwitchAnimation(m_instance.m_twitchFacepalmAnimation, () => m_twitchFacepalm = false);
			}
		}
	}
	private static bool m_twitchWatching;
	public static bool TwitchWatching
	{
		get { return m_twitchWatching; }
		set
		{
			if (m_twitchWatching != value)
			{
				m_twitchWatching = value;
				if (m_instance && m_twitchWatching)
					m_instance.ShowTwitchAnimation(m_instance.m_twitchWatchingAnimation, () => m_twitchWatching = false);
			}
		}
	}
	private Coroutine m_twitchAnimCoroutine;
	/// <summary>
	/// Resets the flag of the gesture that is pending or last queued. It runs when the gesture
	/// starts, when a newer gesture replaces it, or on destroy.
	/// </summary>
	private System.Action m_twitchAnimCallback;

	/// <summary>
	/// base.Awake runs first, since Model and animation playback may depend on it. Flags set before
	/// this dealer existed are then shown instantly.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_instance = this;
		if (m_twitchEnvironmentOn)
			SnapShowTwitchEnvironment();
		// Must run before SnapShowTwitchDiscoBall, which positions both models from this value.
		m_twitchDiscoBallPosition = m_twitchDiscoBallModelOff.position;
		if (m_twitchDiscoBallOn)
			SnapShowTwitchDiscoBall();
		if (m_twitchShadesOn)
			SnapShowTwitchShades();
		if (m_twitchTophatOn)
			SnapShowTwitchHat(m_twitchTophatRef);
		if (m_twitchTallHatOn)
			SnapShowTwitchHat(m_twitchTallHatRef);
		if (m_twitchTricornHatOn)
			SnapShowTwitchHat(m_twitchTricornHatRef);
		if (m_twitchBycoketHatOn)
			SnapShowTwitchHat(m_twitchBycoketHatRef);
		if (m_twitchCrownHatOn)
			SnapShowTwitchHat(m_twitchCrownHatRef);
		if (m_twitchFacepalm)
			ShowTwitchAnimation(m_twitchFacepalmAnimation, () => m_twitchFacepalm = false);
		if (m_twitchWatching)
			ShowTwitchAnimation(m_twitchWatchingAnimation, () => m_twitchWatching = false);
	}

	/// <summary>
	/// Fires any pending gesture callback so its static flag does not stay true and replay on the
	/// next dealer's Awake.
	/// </summary>
	private void OnDestroy()
	{
		m_instance = null;
		if (m_twitchAnimCallback != null)
			m_twitchAnimCallback();
	}

	/// <summary>
	/// Returns the helper from the string overload, so callers can poll its Completed state.
	/// </summary>
	public AnimationMecanimHelper PlayAnimation(Animation a_anim, AnimatorEvents.AnimationEventDelegate a_onAnimationEvent = null)
	{
		string animation = AnimationNames[(int)a_anim];
		return PlayAnimation(animation, a_onAnimationEvent);
	}

	/// <summary>
	/// Must be yielded from a coroutine. It polls helper.Completed once per frame until the
	/// animation reports completion.
	/// </summary>
	public IEnumerator PlayAnimationAndWait(Animation a_anim, AnimatorEvents.AnimationEventDelegate a_onAnimationEvent = null)
	{
		string animation = AnimationNames[(int)a_anim];
		var helper = PlayAnimation(animation, a_onAnimationEvent);
		while (!helper.Completed)
			yield return null;
	}

	/// <summary>
	/// Starts the overlay transition, which swaps the materials partway through.
	/// </summary>
	private void ShowTwitchEnvironment()
	{
		m_twitchEnvironmentCoroutine = StartCoroutine(DoShowTwitchEnvironment());
	}

	private void HideTwitchEnvironment()
	{
		// If the transition is interrupted, the overlay would stay enabled, so it is turned off
		// here. Materials are always reverted and the environment state is reset, even if the swap
		// had not happened yet.
		if (m_twitchEnvironmentCoroutine != null)
		{
			StopCoroutine(m_twitchEnvironmentCoroutine);
			m_twitchEnvironmentCoroutine = null;
			var uber = UI3D.Instance.UICamera.GetComponent<HoFUberPostProcessing>();
			uber.EnableOverlayTexture = false;
			uber.OverlayTexture = null;
		}
		foreach (var material in m_twitchEnvironmentMaterials)
		{
			material.Revert();
		}
		Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.ResetEnvironmentState();
	}

	/// <summary>
	/// Shows the overlay texture over the whole transition, with its strength driven by the curve,
	/// and swaps the environment materials once at the switch time.
	/// </summary>
	private IEnumerator DoShowTwitchEnvironment()
	{
		var uber = UI3D.Instance.UICamera.GetComponent<HoFUberPostProcessing>();
		uber.EnableOverlayTexture = true;
		uber.OverlayTexture = m_twitchEnvironmentSwitchOverlay.Texture;
		bool didSwap = false;
		float startTime = Time.realtimeSinceStartup;
		// A Duration of zero skips the loop entirely; the fallback below still performs the swap.
		while (Time.realtimeSinceStartup - startTime < m_twitchEnvironmentSwitchOverlay.Duration)
		{
			float time = (Time.realtimeSinceStartup - startTime) / m_twitchEnvironmentSwitchOverlay.Duration;
			float curveValue = m_twitchEnvironmentSwitchOverlay.Curve.Evaluate(time);
			uber.OverlayTextureContribution = curveValue * m_twitchEnvironmentSwitchOverlay.Intensity;
			// didSwap ensures the swap and pending-state call happen once, on the first frame at
			// or past the switch point.
			if (!didSwap && time >= m_twitchEnvironmentSwitchTime)
			{
				didSwap = true;
				SnapShowTwitchEnvironment();
				Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.SetPendingState(Fentera.EnvironmentalStates.EnvironmentStateCaravanType.Twitch);
			}
			yield return null;
		}
		uber.EnableOverlayTexture = false;
		uber.OverlayTexture = null;
		// Covers a transition shorter than one frame, or a switch time never reached inside the
		// loop.
		if (!didSwap)
		{
			SnapShowTwitchEnvironment();
			Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.SetPendingState(Fentera.EnvironmentalStates.EnvironmentStateCaravanType.Twitch);
		}
		m_twitchEnvironmentCoroutine = null;
	}

	private void SnapShowTwitchEnvironment()
	{
		foreach (var material in m_twitchEnvironmentMaterials)
		{
			material.Apply();
		}
	}

	/// <summary>
	/// Does nothing unless both models are assigned. Any running slide is stopped first so only one
	/// coroutine moves the models.
	/// </summary>
	private void ShowTwitchDiscoBall()
	{
		if (!m_twitchDiscoBallModelOn || !m_twitchDiscoBallModelOff)
			return;
		if (m_twitchDiscoBallCoroutine != null)
		{
			StopCoroutine(m_twitchDiscoBallCoroutine);
			m_twitchDiscoBallCoroutine = null;
		}
		m_twitchDiscoBallCoroutine = StartCoroutine(DoShowTwitchDiscoBall(m_twitchDiscoBallModelOn, m_twitchDiscoBallModelOff));
	}

	private void HideTwitchDiscoBall()
	{
		if (!m_twitchDiscoBallModelOn || !m_twitchDiscoBallModelOff)
			return;
		if (m_twitchDiscoBallCoroutine != null)
		{
			StopCoroutine(m_twitchDiscoBallCoroutine);
			m_twitchDiscoBallCoroutine = null;
		}
		m_twitchDiscoBallCoroutine = StartCoroutine(DoShowTwitchDiscoBall(m_twitchDiscoBallModelOff, m_twitchDiscoBallModelOn));
	}

	/// <summary>
	/// Slides the outgoing model (a_modelOff) from the resting spot up to the parked height, hides
	/// it, then shows the incoming model and slides it down to rest. Hide calls it with the roles
	/// swapped.
	/// </summary>
	private IEnumerator DoShowTwitchDiscoBall(Transform a_modelOn, Transform a_modelOff)
	{
		var onPos = m_twitchDiscoBallPosition;
		// Computed from the stored resting position, not from the models' current positions. An
		// interrupted slide therefore restarts from rest instead of from its mid-point.
		var offPos = m_twitchDiscoBallPosition + Vector3.up * m_twitchDiscoBallOffHeight;
		a_modelOff.gameObject.SetActive(true);
		a_modelOn.gameObject.SetActive(false);
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < m_twitchDiscoBallLerpDuration)
		{
			float time = (Time.realtimeSinceStartup - startTime) / m_twitchDiscoBallLerpDuration;
			a_modelOff.position = Vector3.Lerp(onPos, offPos, time);
			yield return null;
		}
		// Snaps to the exact end, since the last loop frame stops short of time 1.
		a_modelOff.position = offPos;
		a_modelOff.gameObject.SetActive(false);
		a_modelOn.gameObject.SetActive(true);
		startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < m_twitchDiscoBallLerpDuration)
		{
			float time = (Time.realtimeSinceStartup - startTime) / m_twitchDiscoBallLerpDuration;
			a_modelOn.position = Vector3.Lerp(offPos, onPos, time);
			yield return null;
		}
		a_modelOn.position = onPos;
		m_twitchDiscoBallCoroutine = null;
	}

	/// <summary>
	/// The instant end state of a show: the on model is at rest and visible, and the off model is
	/// hidden and parked above.
	/// </summary>
	private void SnapShowTwitchDiscoBall()
	{
		m_twitchDiscoBallModelOn.position = m_twitchDiscoBallPosition;
		m_twitchDiscoBallModelOn.gameObject.SetActive(true);
		m_twitchDiscoBallModelOff.gameObject.SetActive(false);
		m_twitchDiscoBallModelOff.position = m_twitchDiscoBallPosition + Vector3.up * m_twitchDiscoBallOffHeight;
	}

	/// <summary>
	/// Coroutine is stored so HideTwitchShades can cancel a slide in progress.
	/// </summary>
	private void ShowTwitchShades()
	{
		m_twitchShadesCoroutine = StartCoroutine(DoShowTwitchShades());
	}

	/// <summary>
	/// Destroys the shades whether they are still sliding or already attached.
	/// </summary>
	private void HideTwitchShades()
	{
		if (m_twitchShadesCoroutine != null)
		{
			StopCoroutine(m_twitchShadesCoroutine);
			m_twitchShadesCoroutine = null;
		}
		if (m_twitchShades != null)
		{
			Destroy(m_twitchShades.gameObject);
			m_twitchShades = null;
		}
	}

	/// <summary>
	/// Creates the shades at once and moves them each frame from the lerp node's pose toward the
	/// attach node's pose, then parents them.
	/// </summary>
	private IEnumerator DoShowTwitchShades()
	{
		var lerpTarget = Model.FindAttachNode(m_twitchShadesLerpNode);
		var attachTarget = Model.FindAttachNode(m_twitchShadesAttachNode);
		m_twitchShades = Instantiate(m_twitchShadesPrefab);
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < m_twitchShadesLerpDuration)
		{
			float time = (Time.realtimeSinceStartup - startTime) / m_twitchShadesLerpDuration;
			// Both node transforms are read every frame, so the slide follows the model while it
			// animates.
			m_twitchShades.position = Vector3.Lerp(lerpTarget.position, attachTarget.position, time);
			m_twitchShades.rotation = Quaternion.Slerp(lerpTarget.rotation, attachTarget.rotation, time);
			yield return null;
		}
		AttachTwitchShades();
		m_twitchShadesCoroutine = null;
	}

	/// <summary>
	/// Used from Awake to restore shades without the slide.
	/// </summary>
	private void SnapShowTwitchShades()
	{
		m_twitchShades = Instantiate(m_twitchShadesPrefab);
		AttachTwitchShades();
	}

	/// <summary>
	/// Parents to the attach node with an identity local pose and unit scale, so the node alone
	/// decides placement.
	/// </summary>
	private void AttachTwitchShades()
	{
		var attachTarget = Model.FindAttachNode(m_twitchShadesAttachNode);
		m_twitchShades.parent = attachTarget;
		m_twitchShades.localPosition = Vector3.zero;
		m_twitchShades.localRotation = Quaternion.identity;
		m_twitchShades.localScale = Vector3.one;
	}

	/// <summary>
	/// Setters call HideTwitchHat first, so any previous hat and its coroutine are gone before this
	/// starts.
	/// </summary>
	private void ShowTwitchHat(string a_hatRef)
	{
		m_twitchHatCoroutine = StartCoroutine(DoShowTwitchHat(a_hatRef));
	}

	private void HideTwitchHat()
	{
		if (m_twitchHatCoroutine != null)
		{
			StopCoroutine(m_twitchHatCoroutine);
			m_twitchHatCoroutine = null;
		}
		if (m_twitchHat != null)
		{
			Destroy(m_twitchHat.gameObject);
			m_twitchHat = null;
		}
	}

	/// <summary>
	/// Loads the hat prefab asynchronously, then slides the new instance from the lerp node to the
	/// attach node over m_twitchHatLerpDuration before parenting it.
	/// </summary>
	private IEnumerator DoShowTwitchHat(string a_hatRef)
	{
		var operation = AssetBundleManager.Instance.LoadAssetAsync<GameObject>(a_hatRef);
		// With no load operation, nothing is created and the hat flag stays on with no visible
		// hat.
		if (operation == null)
			yield break;
		yield return StartCoroutine(operation);
		var prefab = operation.GetAsset<GameObject>();
		var lerpTarget = Model.FindAttachNode(m_twitchHatLerpNode);
		var attachTarget = Model.FindAttachNode(m_twitchHatAttachNode);
		m_twitchHat = Instantiate(prefab).transform;
		float startTime = Time.realtimeSinceStartup;
		// With the default 1 s duration at 60 fps, time steps about 0.017 per frame.
		while (Time.realtimeSinceStartup - startTime < m_twitchHatLerpDuration)
		{
			float time = (Time.realtimeSinceStartup - startTime) / m_twitchHatLerpDuration;
			m_twitchHat.position = Vector3.Lerp(lerpTarget.position, attachTarget.position, time);
			m_twitchHat.rotation = Quaternion.Slerp(lerpTarget.rotation, attachTarget.rotation, time);
			yield return null;
		}
		AttachTwitchHat();
		m_twitchHatCoroutine = null;
	}

	/// <summary>
	/// Loads synchronously because it runs during Awake, where the hat must appear at once.
	/// </summary>
	private void SnapShowTwitchHat(string a_hatRef)
	{
		var prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(a_hatRef);
		m_twitchHat = Instantiate(prefab.transform);
		AttachTwitchHat();
	}

	/// <summary>
	/// Same parenting rule as the shades: identity local transform and unit scale under the attach
	/// node.
	/// </summary>
	private void AttachTwitchHat()
	{
		var attachTarget = Model.FindAttachNode(m_twitchHatAttachNode);
		m_twitchHat.parent = attachTarget;
		m_twitchHat.localPosition = Vector3.zero;
		m_twitchHat.localRotation = Quaternion.identity;
		m_twitchHat.localScale = Vector3.one;
	}

	/// <summary>
	/// Only one gesture can wait at a time. A waiting one is cancelled, and its callback still
	/// fires so its flag returns to false before the new request takes over.
	/// </summary>
	private void ShowTwitchAnimation(string a_animation, System.Action a_callback)
	{
		if (m_twitchAnimCoroutine != null)
		{
			StopCoroutine(m_twitchAnimCoroutine);
			m_twitchAnimCoroutine = null;
		}
		if (m_twitchAnimCallback != null)
		{
			m_twitchAnimCallback();
			m_twitchAnimCallback = null;
		}
		m_twitchAnimCallback = a_callback;
		m_twitchAnimCoroutine = StartCoroutine(DoShowTwitchAnimation(a_animation));
	}

	/// <summary>
	/// Waits until the dealer's current animation is in the Idle sub-tag so a gesture never cuts
	/// into a dealing animation.
	/// </summary>
	private IEnumerator DoShowTwitchAnimation(string a_animation)
	{
		while (!IsInSubTag("Idle"))
			yield return null;
		PlayAnimation(a_animation);
		// The callback clears the flag as soon as the gesture starts playing, not when it ends.
		if (m_twitchAnimCallback != null)
		{
			m_twitchAnimCallback();
			m_twitchAnimCallback = null;
		}
		m_twitchAnimCoroutine = null;
	}
}
