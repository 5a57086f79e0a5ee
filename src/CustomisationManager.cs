using System;
using System.Collections.Generic;
using Fentera.Cameras;
using Fentera.EnvironmentalStates;
using UnityEngine;

/// <summary>
/// The customisation scene's root: the model display, the scene's environment and lights, the
/// prefabs of its interface and camera, and the companion effects shown for the companions
/// brought along. Timer counts the seconds since the scene woke.
/// </summary>
public class CustomisationManager : MonoBehaviour
{
	/// <summary>
	/// The effect triggered on the scene's prop when a companion of the type comes along.
	/// </summary>
	[Serializable]
	public class CompanionEffect
	{
		public CompanionType Companion;
		public string Effect;
	}

	private static CustomisationManager s_instance;

	[SerializeField] private CustomisedModelDisplay m_customModelDisplay;
	[SerializeField] private EnvironmentStateManager m_customisationEnvironment;
	[SerializeField] private LightIntensityTween[] m_characterLights = new LightIntensityTween[0];
	[SerializeField] private Transform m_cardContainer;
	[SerializeField] private UICustomisation m_uiCustomisationPrefab;
	[SerializeField] private PlayerCamera m_customisationCameraPrefab;
	[SerializeField] private AnimatedProp m_companionProp;
	[SerializeField] private CompanionEffect[] m_companionEffects = new CompanionEffect[0];

	private float m_startTime;

	public static CustomisationManager Instance
	{
		get { return s_instance; }
	}

	public CustomisedModelDisplay CustomModelDisplay
	{
		get { return m_customModelDisplay; }
	}

	public EnvironmentStateManager CustomisationEnvironment
	{
		get { return m_customisationEnvironment; }
	}

	public LightIntensityTween[] CharacterLights
	{
		get { return m_characterLights; }
	}

	/// <summary>
	/// Where the customisation cards are laid out.
	/// </summary>
	public Transform CardContainer
	{
		get { return m_cardContainer; }
	}

	public UICustomisation UICustomisationPrefab
	{
		get { return m_uiCustomisationPrefab; }
	}

	public PlayerCamera CustomisationCameraPrefab
	{
		get { return m_customisationCameraPrefab; }
	}

	/// <summary>
	/// Seconds since the scene woke.
	/// </summary>
	public float Timer
	{
		get { return Time.time - m_startTime; }
	}

	private void Awake()
	{
		s_instance = this;
		m_startTime = Time.time;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// Triggers the effect of each companion type that a companion brought along has: those the
	/// customisation state is given, else the player's own companion.
	/// </summary>
	public void ApplyCompanionEffects()
	{
		List<CompanionCard> companions = new List<CompanionCard>();
		if (GameState_Customisation_In.GetCompanions != null)
		{
			companions.AddRange(GameState_Customisation_In.GetCompanions());
		}
		else if (Player.Instance != null && Player.Instance.CompanionCard != null)
		{
			companions.Add(Player.Instance.CompanionCard);
		}

		if (m_companionProp == null)
		{
			return;
		}

		foreach (CompanionEffect companionEffect in m_companionEffects)
		{
			foreach (CompanionCard companion in companions)
			{
				if (companion != null && companion.ContainsCompanionType(companionEffect.Companion))
				{
					m_companionProp.TriggerEffect(companionEffect.Effect);
					break;
				}
			}
		}
	}
}
