/*
 * Runs the move from the card table into a combat level. On the normal path, Startup picks at most
 * one intro showcase (boss, spawner or equipment), flies the cards into a wormhole and loads the
 * level and player. It then hands off to the InitLevel hook, whose callback runs LevelTransition.
 * LevelTransition creates spawners, plays the intro camera, waits for showcase input and fades,
 * then CompleteStartup switches to GameState_Level_Play. A dev run skips the cards and showcase
 * and builds the fight straight from CombatEncounterDescriptor. The m_intro* fields and spawn
 * flags are shared across these coroutines, and the Invoke callbacks and public properties expose
 * them to other code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fentera;
using Fentera.UI;
using Fentera.Environment;
using Fentera.Graphics;
using Fentera.Cameras;
using Fentera.PostProcess;
using Fentera.EnvironmentalStates;

using UnityEngine.SceneManagement;
using Fentera.Data;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Uses StartCoroutine, Invoke and CancelInvoke on itself, so the whole sequence runs as coroutines
/// on this component and stops if it is disabled or destroyed.
/// </summary>
public class GameState_Level_In : GameState, ITransition, IUISelectionObject, ISpawnDelay
{
	/// <summary>
	/// Durations in seconds for the card-to-wormhole animation; the defaults are set on
	/// m_transitionTimes below and can be overridden in the inspector.
	/// </summary>
	[System.Serializable]
	public struct TransitionInTimes
	{
		/// <summary>
		/// Flight time of each encounter card into the combat intro container.
		/// </summary>
		public float EncounterFlightTime;
		/// <summary>
		/// Pause after the encounter cards are sent, before the showcase card and friendly cards
		/// start.
		/// </summary>
		public float EncounterPauseTime;
		/// <summary>
		/// Flight time for friendly and displayed cards, which use the left flight path.
		/// </summary>
		public float LeftTime;
		/// <summary>
		/// Flight time for enemy cards and for the extra equipment cards, which use the right and
		/// equipment paths.
		/// </summary>
		public float RightTime;
		/// <summary>
		/// Flight time of the single showcase card.
		/// </summary>
		public float FeatureTime;
		/// <summary>
		/// Gap between launching consecutive cards in one group; three cards at 0.4 take 1.2
		/// seconds to launch.
		/// </summary>
		public float CardSplitTime;
		/// <summary>
		/// Added to a fixed one-second wait in TriggerWormhole before the wormhole transition
		/// begins, so the default gives 2.5 seconds.
		/// </summary>
		public float WormholeDelay;
	}

	/// <summary>
	/// Intro cameras and light rigs chosen per showcase; wormholeNormal is the default camera,
	/// spawnerFallback and defaultLightRig fill in when a boss or spawner definition supplies none.
	/// </summary>
	[System.Serializable]
	public class IntroCamData
	{
		public AnimatedCamera wormholeNormal;
		public AnimatedCamera playerSword;
		public AnimatedCamera playerShield;
		public AnimatedCamera playerTwoHanded;
		public AnimatedCamera playerDualWield;
		public AnimatedCamera playerHelm;
		public AnimatedCamera playerArmor;
		public AnimatedCamera spawnerFallback;
		public ShowCaseLightRig defaultLightRig;

		public Transform playerSwordTitle;
		public Transform playerShieldTitle;
		public Transform playerTwoHandedTitle;
		public Transform playerDualWieldTitle;
		public Transform playerHelmTitle;
		public Transform playerArmorTitle;
		public Transform spawnerFallbackTitle;
		public ShowCaseLightRig playerSwordLightRig;
		public ShowCaseLightRig playerShieldLightRig;
		public ShowCaseLightRig playerTwoHandedLightRig;
		public ShowCaseLightRig playerDualWieldLightRig;
		public ShowCaseLightRig playerHelmLightRig;
		public ShowCaseLightRig playerArmorLightRig;
	}
	
	/// <summary>
	/// World darken intensity for the non-trap intro: enemy when the intro spawner card is on the
	/// enemy team, friendly otherwise.
	/// </summary>
	[System.Serializable]
	public class WorldDarkenFadeIntensity
	{
		public float enemy = 0f;
		public float friendly = 0f;
	}
		
	public delegate Card OnCardTransitionHandler(Card a_card);
	/// <summary>
	/// Signature of InitLevel: the handler receives a callback it must invoke for the transition to
	/// continue.
	/// </summary>
	public delegate void LevelInDelegate(System.Action a_callback);
	public delegate EnvironmentStateFaction EnvironmentFactionDelegate();
	public delegate EnvironmentStateType EnvironmentStateDelegate();
	public delegate AssetBundleLoadAssetOperation QuestPrefabDelegate();
	public delegate void StartupDelegate();
	public delegate bool EnvironmentStateDefaultRandomDelegate();
	public delegate CombatEncounter.SceneData GetSceneDataDelegate();

	/// <summary>
	/// Provider of the scene data for the level about to load; read once per Startup, and when
	/// unset m_sceneData becomes null.
	/// </summary>
	public static GetSceneDataDelegate GetSceneData;
	
	/// <summary>
	/// Called on the normal path after the level loads, with DoInitLevelComplete; if it is unset or
	/// never calls back, LevelTransition and the switch to GameState_Level_Play never happen.
	/// </summary>
	public static LevelInDelegate InitLevel { get; set; }
	/// <summary>
	/// Supplies the environment faction in SetUpLevelEnvironmentState; when unset the faction
	/// becomes None.
	/// </summary>
	public static EnvironmentFactionDelegate GetEnvironmentFaction { get; set; }
	/// <summary>
	/// Starts loading an optional quest prop; LoadLevel waits for it and places it through
	/// Level.Instance.InstantiateEncounterObject.
	/// </summary>
	public static QuestPrefabDelegate LoadQuestPrefab { get; set; }
	/// <summary>
	/// Invoked by CompleteStartup just before the switch to GameState_Level_Play.
	/// </summary>
	public static StartupDelegate OnStartupComplete { get; set; }
  	/// <summary>
  	/// Seconds from the asset timer start to the end of additive level loading, measured in
  	/// LoadLevel with realtimeSinceStartup.
  	/// </summary>
  	public static float s_lastLevelLoadTime = 0f;
	[SerializeField] private TransitionInTimes m_transitionTimes = new TransitionInTimes
	{
		EncounterFlightTime = 1f,
		EncounterPauseTime = 0.5f,
		LeftTime = 1.5f,
		RightTime = 1.5f,
		FeatureTime = 1f,
		CardSplitTime = 0.4f,
		WormholeDelay = 1.5f,
	};
	[SerializeField] private Menu m_levelInMenu = null;
	[SerializeField] private Menu m_playMenu = null;
	[SerializeField] private Transform m_skipObject = null;
	[SerializeField] private AudioListener m_cardTableAudioListener = null; 
	[SerializeField] private Camera m_cardTable3DUICamera = null;
	[SerializeField] private Camera m_combat3DUICamera = null;
	[SerializeField] private AnimatedCamera m_levelWormholeIntroCamera = null; 
	[SerializeField] private IntroCamData m_introCameras = null;
	[SerializeField] private FlightPath m_encounterFlightPath = null;
	[SerializeField] private FlightPath m_equipmentFlightPath = null;
	[SerializeField] private FlightPath m_leftShowcaseFlightPath = null;
	[SerializeField] private FlightPath m_rightShowcaseFlightPath = null;
	[SerializeField] private FlightPath m_leftFlightPath = null;
	[SerializeField] private FlightPath m_rightFlightPath = null;
	[SerializeField] private Menu m_showcaseMenu = null;
	[SerializeField] private UIShowcase m_uiShowcase = null;
	[SerializeField] private WorldDarkenFadeIntensity m_worldDarkenFadeIntensity = null; 

	/// <summary>
	/// Name of the scene LevelManager last loaded, set together with s_lastLevelLoadTime.
	/// </summary>
	public static string s_lastLevelLoadedName = string.Empty;
	/// <summary>
	/// Static, so SceneData stays readable by other code after this state has moved on; refreshed
	/// at each Startup.
	/// </summary>
	private static CombatEncounter.SceneData m_sceneData = null;

	public static CombatEncounter.SceneData SceneData 
	{
		get { return m_sceneData; }
	}
	
	/// <summary>
	/// Set by SkipTransition to make WaitForSeconds end early; LoadLevel resets it to false.
	/// </summary>
	private bool m_skip = false;
	/// <summary>
	/// Profile key of the intro chosen by DetermineShowcase; after the showcase LevelTransition
	/// stores it as played and clears it.
	/// </summary>
	private string m_playingIntroId = null;

	/// <summary>
	/// Raised near the end of LevelTransition, or at once in dev runs; exposed through StartSpawn.
	/// </summary>
	private bool m_startSpawn = false;
	/// <summary>
	/// Raised when the intro camera reaches its UnitAnimationStartTime, at once when that time is
	/// zero, and unconditionally after the showcase; exposed through StartShowCaseSpawn.
	/// </summary>
	private bool m_startShowCaseSpawn = false;
    /// <summary>
    /// Spawn animation name for an equipment showcase, filled by the equipment SetIntroVariables;
    /// when non-empty LevelTransition triggers StopSpawn on the player.
    /// </summary>
    private string m_playerShowCaseAnim = null;
	/// <summary>
	/// Light rig placed at the intro spawn; hidden until OnShowCaseTitle or OnShowCaseLightRig
	/// shows it unless the intro is equipment, and destroyed after the camera blend.
	/// </summary>
	private ShowCaseLightRig m_introLightRigInstance = null;
	/// <summary>
	/// Makes OnShowCaseTitle push the showcase menu only once per Startup and tells LevelTransition
	/// to pop that menu afterwards.
	/// </summary>
	private bool m_showcaseMenuTriggered = false;
	/// <summary>
	/// Backs CanProceed; true while a showcase title waits for input, cleared after the fade to
	/// black.
	/// </summary>
	private bool m_waitForShowCase = false;
	/// <summary>
	/// Cleared only by OnShowcaseInput; LevelTransition keeps looping until it is false and the
	/// intro clip has stopped.
	/// </summary>
	private bool m_waitingForIntroInput = false;
	/// <summary>
	/// Boss and spawner intros set this together with m_introSpawnerCard; equipment intros use
	/// m_introEquipment instead.
	/// </summary>
	private AIRef m_introAIRef = null;
	private SpawnerCard m_introSpawnerCard = null;
	private EquipmentCard m_introEquipment = null;
	/// <summary>
	/// UI effect fired by OnShowCaseTitle at the intro location; chosen in DetermineShowcase by
	/// showcase type and team.
	/// </summary>
	private string m_showcaseTitleTrigger = null;
	/// <summary>
	/// Where the intro happens: the matched template source or spawner transform from
	/// CreateSpawners, or null so callers fall back to the level's PlayerSpawn.
	/// </summary>
	private Transform m_introTransform = null;
	private ShowcaseType m_showcaseType = ShowcaseType.None;
	/// <summary>
	/// Equipped cards that fly into the wormhole alongside the showcase card; the showcase
	/// equipment itself is excluded.
	/// </summary>
	private List<Card> m_equipmentCards = null;
	/// <summary>
	/// Cards taken out of their containers for the animation; ResetCards deals them back into their
	/// last containers and clears the list.
	/// </summary>
	private List<Card> m_equipmentCardsToReset = null;

	/// <summary>
	/// Prefixes for profile keys; a monster template with ShowcaseId X gives the key INTRO_MO_X.
	/// </summary>
	private readonly string INTRO_COMPANION_PREFIX = "INTRO_CO_";
	private readonly string INTRO_EQUIPMENTCARD_PREFIX = "INTRO_EQ_";
	private readonly string INTRO_MONSTER_PREFIX = "INTRO_MO_";
	
	/// <summary>
	/// Set by DetermineShowcase; Boss and Spawner both work from m_introSpawnerCard, Equipment from
	/// m_introEquipment.
	/// </summary>
	public enum ShowcaseType
	{
		None,
		Boss,
		Spawner,
		Equipment
	}

	public enum IntroShowCase
	{
		PlayerSword = 0,
		PlayerShield,
		PlayerTwoHanded,
		PlayerDualWield,
		PlayerHelm,
		PlayerArmor,
		SpawnerFallback, 
	}
	
	public bool StartSpawn
	{
		get { return m_startSpawn; }
	}
	
	public bool StartShowCaseSpawn
	{
		get { return m_startShowCaseSpawn; }
	}
	
    public string PlayerShowCaseAnim
    {
        get { return m_playerShowCaseAnim; }
    }
	
	/// <summary>
	/// Clears the static hooks so callbacks registered by other objects are not kept past this
	/// component's lifetime.
	/// </summary>
	void OnDestroy()
	{
		InitLevel = null;
		GetSceneData = null;
		GetEnvironmentFaction = null;
		LoadQuestPrefab = null;
		OnStartupComplete = null;
	}
	
	/// <summary>
	/// Hides the cursor for the whole transition; OnExit restores it. Startup drives everything
	/// else.
	/// </summary>
	protected override void OnEnter()
	{
		Debug.Log("GameState_Level_In.OnEnter");
			
		UIInputManager.DisableCursor = true;
		StartCoroutine(Startup());
	}
	
	protected override void OnExit()
	{
		Debug.Log("GameState_Level_In.OnExit");
		UIInputManager.DisableCursor = false;
	}
	
	/// <summary>
	/// Makes every pending WaitForSeconds from this transition return on its next frame.
	/// </summary>
	private void SkipTransition()
	{
		m_skip = true;
        UISelection.TryClearHover(this);
	}
	
	/// <summary>
	/// Two paths: the normal path loads through the wormhole and finishes through InitLevel and
	/// OnInitLevelComplete; a dev run builds the encounter directly and finishes here.
	/// </summary>
	private IEnumerator Startup()
	{
		Player.Instance.SetStatsCombatMode(true);

		if(!Game.IsDevRun)
		{
			// Push can refuse, so it is retried every frame until the level-in menu is on the
			// stack.
			while(!MenuManager.Instance.Push(m_levelInMenu))
			{
				yield return null;
			}

			UI2D.Instance.HighlightNavBarElement(NavBarControl.NavElementTag.navbar_inventory, false);
		}
		// Reset per entry so flags from a previous level do not leak into this one.
		m_showcaseMenuTriggered = false;
		m_startSpawn = false;
		m_startShowCaseSpawn = false;
        m_playerShowCaseAnim = null;

		if(!Game.IsDevRun)
		{
			// Chosen before LoadLevel because AnimateCards reads m_introEquipment and
			// m_introSpawnerCard to pick the featured card.
			DetermineShowcase();
		}
		
		if(GetSceneData != null) 
		{
			m_sceneData = GetSceneData();
		}
		else
		{
			m_sceneData = null;
		}

		// Runs the card animation, scene load and player creation; nothing below starts until it
		// finishes.
		yield return StartCoroutine(LoadLevel());

		CombatEncounter combat = null;

		if(!Game.IsDevRun)
		{
			// Makes the first camera switch in the new level cut instead of blending;
			// LevelTransition turns this off at the very end.
			PlayerCamera.Instance.InstantBlend = true;

			if(InitLevel != null)
			{
				InitLevel(DoInitLevelComplete);
			}

			// The normal path ends here; it carries on only when InitLevel calls
			// DoInitLevelComplete. This also keeps it from reaching combat.Begin, where combat is
			// still null.
			yield break;
		}
		else
		{
			// Dev runs have no showcase, so both spawn gates open at once.
			m_startSpawn = true;
			m_startShowCaseSpawn = true;
			
			combat = CombatEncounterDescriptor.Instance.InstantiateCombatEncounter(null);
			CombatEncounter.Instance.AllowInput = true;

			PlayerController.Instance.Inventory.CreateArmour();
			PlayerController.Instance.Inventory.CreateHelm();
			PlayerController.Instance.Inventory.CreateShield();
			PlayerController.Instance.Inventory.CreateWeapon();
			PlayerController.Instance.Inventory.CreateNonVisibleEquipment();
			PlayerController.Instance.Modifiers.CreateBlessings();
			PlayerController.Instance.Modifiers.CreateCurses();
			PlayerController.Instance.RuleChanges.CreateRuleChanges();
			
			// Creates a pool object when none exists, so CacheAndBuild below has an instance to
			// run on.
			if(LevelPool.Instance == null)
			{
				GameObject poolObj = new GameObject("Level Pool");
				poolObj.AddComponent<LevelPool>();
			}

			yield return StartCoroutine(LevelPool.Instance.CacheAndBuild(null, true));

			// Spawners are created straight from the descriptor data with their list index;
			// LocationIndex is not set on this path.
			List<AISpawner> spawners = CombatEncounterDescriptor.Instance.CombatEncounterData.EnemySpawners;
			for(int i = 0; i < spawners.Count; i++)
			{
				SpawnerInfo spawnerInfo = new SpawnerInfo 
				{ 
					Team = TeamType.Enemy, 
					Index = i,
				};
				combat.CreateSpawner(spawnerInfo); 
			}	
			
			List<AISpawner> friendlySpawners = CombatEncounterDescriptor.Instance.CombatEncounterData.FriendlySpawners;
			for(int i = 0; i < friendlySpawners.Count; i++)
			{
				SpawnerInfo spawnerInfo = new SpawnerInfo
				{ 
					Team = TeamType.Player, 
					Index = i,
				};
				combat.CreateSpawner(spawnerInfo); 
			}	

			PlayerController.Instance.Utilities.CreateUtilityModifiers();

			// Boss setup runs only when a BossBattleManager exists in the level.
			BossBattleManager bossMan = BossBattleManager.Instance;
			if(bossMan != null)
			{
				yield return StartCoroutine(bossMan.Init());
			}

			//Just wait for bundles to load
			yield return new WaitForSeconds(3f);
		}

		// A level run on its own begins its fight here; an encounter's begins in its
		// OnStartupComplete.
		combat.Begin();
			
		// Dev runs fire the transition-complete hook here; on the normal path LevelTransition
		// fires it.
		if(CombatEncounter.Instance != null && 
		   CombatEncounter.OnTransitionInComplete != null)
		{
			CombatEncounter.OnTransitionInComplete(CombatEncounter.Instance);
		}

		// Reached only by dev runs; the normal path calls CompleteStartup from
		// OnInitLevelComplete.
		CompleteStartup();
	}
	
	/// <summary>
	/// Plays the dealer intro and the encounter camera, then runs the card flights and the wormhole
	/// trigger side by side, finishing when both are done.
	/// </summary>
	private IEnumerator AnimateCardsIntoWormhole()
	{
		Dealer.Instance.PlayAnimation(Dealer.Animation.CombatIntro);

		CardCamera cardCam = CardCamera.Instance;
		EnterCombatCamera encounterCam = cardCam.EnterCombatCamera;
		cardCam.Add(encounterCam);
		encounterCam.Interpolator.Play(DeckManager.Instance.CombatIntroContainer.transform);
		
		// TriggerWormhole is not awaited; this flag, cleared by its callback, lets the card
		// flights and the wormhole delay overlap.
		bool waitingForWormhole = true;
		StartCoroutine(TriggerWormhole(
		() =>
		{
			waitingForWormhole = false;
		}
		));
		yield return StartCoroutine(AnimateCards());
		while(waitingForWormhole)
		{
			yield return null;
		}

		// Debug cheat: shows the wormhole, rewinds the cards and calls this coroutine again, so
		// the intro repeats for as long as the cheat is on.
		if(DebugMenu_Cheats.InfiniteCombatIntro)
		{
			yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeIn());

			foreach(Card card in DeckManager.Instance.EncounterContainer.Cards)
			{
				card.TriggerEffect("combat_portal_stop");
			}
					
			yield return new WaitForSeconds(5f);

			yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeOut(UI3D.Instance.UICameraFade, false));
	
			ResetCards();
			
			cardCam.Remove(encounterCam, 0f);
			yield return new WaitForSeconds(4f);
		
			yield return  StartCoroutine(AnimateCardsIntoWormhole());
		}
	}
	
	/// <summary>
	/// Gathers every card that should enter the wormhole, registers them with the wormhole mesh and
	/// then flies them in groups, each with its own duration and path.
	/// </summary>
	private IEnumerator AnimateCards()
	{
		DeckManager deck = DeckManager.Instance;
		List<Card> cards = new List<Card>();		
		List<Card> challengeCards = new List<Card>();

		challengeCards.AddRange(deck.EncounterContainer.Cards);
		cards.AddRange(challengeCards);

		List<Card> displayedFriendlyCards = new List<Card>();
		displayedFriendlyCards.AddRange(deck.DisplayContainer.Cards);
		displayedFriendlyCards.AddRange(deck.FriendlyContainer.Cards);
		// The health card is pulled out of the stat hand so it can fly with the friendly cards;
		// ResetCards deals it back into the hidden stat container.
		deck.StatHand.Container.RemoveCard(deck.StatHand.HealthCard,0);	
		displayedFriendlyCards.Add(deck.StatHand.HealthCard);
		cards.Add(deck.StatHand.HealthCard);
		deck.StatHand.HideHand(false);
		
		List<Card> enemyCards = new List<Card>();
		enemyCards.AddRange(deck.EnemyContainer.Cards);

		// Any brimstone enemy card, or a brimstone encounter card, switches the wormhole to the
		// brimstone style.
		bool hasBrimstone = false;
		foreach(Card card in deck.EnemyContainer.Cards)
		{
			if(card.Rarity == CardRarity.Brimstone)
			{
				hasBrimstone = true;
				break;
			}
		}
		cards.AddRange(enemyCards);

		m_equipmentCardsToReset = new List<Card>();
		m_equipmentCards = new List<Card>();
		// Order here is the order the equipment cards fly; slots with nothing equipped are
		// skipped.
		AddEquipment(Equipment.EquipmentType.Weapon		, ref m_equipmentCards);
		AddEquipment(Equipment.EquipmentType.Shield		, ref m_equipmentCards);
		AddEquipment(Equipment.EquipmentType.Armour		, ref m_equipmentCards);
		AddEquipment(Equipment.EquipmentType.Helm		, ref m_equipmentCards);
		AddEquipment(Equipment.EquipmentType.Artifact	, ref m_equipmentCards);

		// Only cards that sat in a container are recorded for reset, so ResetCards has a
		// LastContainer to return them to.
		for(int i = 0; i < m_equipmentCards.Count; ++i)
		{
			Card card = m_equipmentCards[i];
			if(card.Container != null)
			{
				m_equipmentCardsToReset.Add(card);
				card.Container.RemoveCard(card);
			}
		}

		cards.AddRange(m_equipmentCards);

		// A featured equipment card always uses the equipment path. A featured spawner uses the
		// left path if it was a friendly or displayed card and the right path if it was an enemy.
		// Removing it from that group keeps it from flying twice, and the path stays null if it
		// was in neither.
		List<Card> showcaseCards = new List<Card>();
		FlightPath featureFlightPath = null;
		if(m_introEquipment != null)
		{
			showcaseCards.Add(m_introEquipment);

			if(m_introEquipment.Container != null)
			{
				m_equipmentCardsToReset.Add(m_introEquipment);
				m_introEquipment.Container.RemoveCard(m_introEquipment);
			}

			featureFlightPath = m_equipmentFlightPath;
		}
		else if(m_introSpawnerCard != null)
		{
			showcaseCards.Add(m_introSpawnerCard);
			if(displayedFriendlyCards.Remove(m_introSpawnerCard))
			{
				featureFlightPath = m_leftShowcaseFlightPath;
			}
			else if(enemyCards.Remove(m_introSpawnerCard))
			{
				featureFlightPath = m_rightShowcaseFlightPath;
			}
		}

		// The showcase card is added after the others in the full list given to the wormhole and
		// layout.
		cards.AddRange(showcaseCards);	
	
		MeshWormhole.WormholeStyle style = MeshWormhole.WormholeStyle.Default;
		if(Encounter.Instance.Card.Rarity == CardRarity.Brimstone || hasBrimstone)
		{
			style = MeshWormhole.WormholeStyle.Brimstone;
		}
		// A copy of the card list is passed, and the first showcase card, or null, is given as the
		// featured card.
		UI3D.Instance.Wormhole.Setup(new List<Card>(cards), showcaseCards.Count > 0 ? showcaseCards[0] : null, MeshWormhole.WormholeDestination.Combat, style);

		// Order: encounter cards, a pause, then the showcase card started without waiting, then
		// friendly, enemy and equipment groups one after another.
		yield return StartCoroutine(ArrangeCard(challengeCards, cards, deck.CombatIntroContainer.transform, deck.CombatIntroContainer.Layout, m_transitionTimes.EncounterFlightTime, m_encounterFlightPath, "wormhole_start_fast"));
		yield return new WaitForSeconds(m_transitionTimes.EncounterPauseTime);
		StartCoroutine(ArrangeCard(showcaseCards, cards, deck.CombatIntroContainer.transform, deck.CombatIntroContainer.Layout, m_transitionTimes.FeatureTime, featureFlightPath, "wormhole_start_showcase"));
		yield return StartCoroutine(ArrangeCard(displayedFriendlyCards, cards, deck.CombatIntroContainer.transform, deck.CombatIntroContainer.Layout, m_transitionTimes.LeftTime, m_leftFlightPath, "wormhole_start_fast"));
		yield return StartCoroutine(ArrangeCard(enemyCards, cards, deck.CombatIntroContainer.transform, deck.CombatIntroContainer.Layout, m_transitionTimes.RightTime, m_rightFlightPath, "wormhole_start_fast"));
		yield return StartCoroutine(ArrangeCard(m_equipmentCards, cards, deck.CombatIntroContainer.transform, deck.CombatIntroContainer.Layout, m_transitionTimes.RightTime, m_equipmentFlightPath, "wormhole_start_fast"));
	}

	/// <summary>
	/// Starts each card's flight into the shared layout, firing the start effect on launch and
	/// wormhole_arrive on landing, with CardSplitTime between launches; an empty list returns at
	/// once.
	/// </summary>
	private IEnumerator ArrangeCard(List<Card> a_cards, List<Card> a_allCards, Transform a_parent, CardContainerLayout a_layout, float a_duration, FlightPath a_flightPath, string a_wormholeStartEffect)
	{
		for(int i = 0; i < a_cards.Count; ++i)
		{
			Card card = a_cards[i];
			// card is a fresh local each iteration, so every callback fires the arrival effect on
			// its own card.
			CardContainer.ArrangeData arrangeData = new CardContainer.ArrangeData()
			{
				Card = card,
				Cards = a_allCards,
				Parent = a_parent,
				Layout = a_layout,
				Duration = a_duration,
				FlightPath = a_flightPath,
				Callback = (c, cc, t) =>
				{
					card.TriggerEffect("wormhole_arrive");
				},
			};
			// A null or empty effect name skips the launch effect but still moves the card.
			if(!string.IsNullOrEmpty(a_wormholeStartEffect)) 
			{
				card.TriggerEffect(a_wormholeStartEffect);
			}
			CardContainer.ArrangeCard(arrangeData);		
			yield return new WaitForSeconds(m_transitionTimes.CardSplitTime);
		}
	}
	
	/// <summary>
	/// Skips the card already featured as the equipment showcase so it is not added twice.
	/// </summary>
	private void AddEquipment(Equipment.EquipmentType a_type, ref List<Card> a_equipmentList)
	{
		EquipmentCard equipCard = Inventory.GetEquippedCard(Player.Instance.InventoryData, a_type);
		if(equipCard != null && equipCard != m_introEquipment)
		{
			a_equipmentList.Add(equipCard);
		}
	}
	
	/// <summary>
	/// Turns on the caravan-off lighting preset and the portal effect, waits WormholeDelay plus one
	/// second, runs the wormhole transition and then reports through the callback.
	/// </summary>
	private IEnumerator TriggerWormhole(System.Action a_callback)
	{
		LightingManager.Instance.Preset_CaravanOff.TriggerOn();

		foreach(Card card in DeckManager.Instance.EncounterContainer.Cards)
		{
			card.TriggerEffect("combat_portal_start");
		}

		yield return new WaitForSeconds(m_transitionTimes.WormholeDelay);

		yield return new WaitForSeconds(1f);

		yield return StartCoroutine(UI3D.Instance.BeginWormholeTransition(MeshWormhole.Direction.In, UI3D.Instance.UICameraFade));

		if(a_callback != null)
		{
			a_callback();
		}
	}	

	/// <summary>
	/// Returns the card table to its resting layout after the wormhole; the container work happens
	/// only outside dev runs, but decks and spreads are hidden on both paths.
	/// </summary>
	private void ResetCards()
	{
		LightingManager.Instance.Preset_CaravanOff.TriggerOff();

		DeckManager deck = DeckManager.Instance;

		if(!Game.IsDevRun)
		{
			deck.EncounterContainer.RepositionCards();
			for(int i = 0; i < deck.EncounterContainer.Cards.Count; i++)
			{
				EncounterCard card = deck.EncounterContainer.Cards[i] as EncounterCard;
				if(card != null)
				{
					card.UpdateRevealedAppearance();
					card.TriggerEffect("combat_portal_stop");
				}
			}

			deck.FriendlyContainer.RepositionCards();
			deck.EnemyContainer.RepositionCards();
			
			deck.DisplayContainer.RepositionCards();

			deck.StatHand.Container.RepositionCards();
			
			// Deals the health card taken out in AnimateCards into the hidden stat container at
			// index 0, with no animation.
			Card.DealData dealData = new Card.DealData
			{
				Card = deck.StatHand.HealthCard,
				Index = 0,
				Duration = 0.0f,
			};
			deck.StatHand.HiddenContainer.AddCard(dealData);
			deck.StatHand.HiddenContainer.RepositionCards();

			// Only the infinite-intro cheat brings the stat hand back, since that loop returns to
			// the card table.
			if(DebugMenu_Cheats.InfiniteCombatIntro)
			{
				deck.StatHand.ShowHand(false);
			}

			if(m_equipmentCardsToReset != null)
			{
				// Collects each distinct container touched so each is repositioned once after all
				// cards are back.
				List<CardContainer> recu = new List<CardContainer>();
				for(int i = 0; i < m_equipmentCardsToReset.Count; ++i)
				{
					Card card = m_equipmentCardsToReset[i];
					CardContainer cardContainer = card.LastContainer.Container;

					if(!recu.Contains(cardContainer))
					{
						recu.Add(cardContainer);
					}

					// Each card is appended at the end of its last container, so two cards
					// returned to the same container keep the order of m_equipmentCardsToReset.
					dealData = new Card.DealData
					{
						Card = card,
						Index = cardContainer.Cards.Count,
						Duration = 0.0f,
					};
					cardContainer.AddCard(dealData);
				}

				for(int i = 0; i < recu.Count; ++i)
				{
					recu[i].RepositionCards();
				}

				m_equipmentCardsToReset.Clear();
			}
		}

		// Runs on both paths, including dev runs where nothing above was restored.
		DeckManager.Instance.HideDecksAndSpreads(true);
	}

	/// <summary>
	/// Callback given to InitLevel; starts the rest of the normal path on this component.
	/// </summary>
	private void DoInitLevelComplete()
	{
		StartCoroutine(OnInitLevelComplete());
	}
	
	/// <summary>
	/// Posts a spawn stimulus to the player actor, runs the whole intro through LevelTransition,
	/// then finishes startup.
	/// </summary>
	private IEnumerator OnInitLevelComplete()
	{
		Actor playerActor = PlayerController.Instance.GetComponent<Actor>();

		playerActor.PostStimulus(new StimulusSpawn());

		yield return StartCoroutine(LevelTransition());

		CompleteStartup();
	}
	
	/// <summary>
	/// The hook runs before the state switch, so anything it sets up exists when
	/// GameState_Level_Play begins.
	/// </summary>
	private void CompleteStartup()
	{
		if(OnStartupComplete != null)
		{
			OnStartupComplete();
		}

		Game.Instance.SetActiveGameState<GameState_Level_Play>();
	}

	/// <summary>
	/// Normal path: wormhole animation, async scene load, card table unload, active scene switch
	/// and lighting swap. Both paths then create the player camera, singletons, additive levels,
	/// quest prop and player controller.
	/// </summary>
	private IEnumerator LoadLevel()
	{
		// Vsync override stays on for the whole load and is turned off at the end of this
		// coroutine.
		VsyncManager.SyncToRefreshOverrride = true;
		CombatEffect.CanProcess = true;
		m_skip = false;
		// Restarted once the level preload begins on the normal path; in dev runs it keeps this
		// value.
		float loadAssetTimerStart = Time.realtimeSinceStartup;

		float loadLevelTimerStart = Time.realtimeSinceStartup;

		AssetBundleLoadAssetOperation playerOp = null;

		if(!Game.IsDevRun)
		{
			yield return StartCoroutine(AnimateCardsIntoWormhole());

			// On this path m_sceneData must have been supplied by GetSceneData, because its Scene
			// is read here.
			AssetBundleLoadLevelOperation levelLoadOp = LevelManager.Instance.PreLoadLevelAsync(m_sceneData.Scene, true, false);

			UIModels uiModels = UIModels.Instance;
			if(uiModels)
				uiModels.Hide();

			loadAssetTimerStart = Time.realtimeSinceStartup;

			if (Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance != null)
			{
				Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance.gameObject.SetActive(false);
			}

			// With no load operation, the yield below just waits one frame.
			if (levelLoadOp != null)
			{
				levelLoadOp.AllowSceneActivation = true;
			}

			yield return levelLoadOp;

			playerOp = Player.Instance.LoadPlayerControllerAsync();

			// Card table unloading starts only after the level is in and the player controller
			// load has begun.
			yield return CardTableLoader.Instance.UnLoad(true);

			// Make the loaded level the active scene
			int sceneCount = SceneManager.sceneCount;
			// Makes the just-loaded scene active so objects created from here on are placed in it;
			// if no name matches, the active scene is left unchanged.
			for (int i = 0; i < sceneCount; i++)
			{
				UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneAt(i);

				if (scene.name == LevelManager.Instance.LastLoadedSceneName)
				{
					SceneManager.SetActiveScene(scene);
					break;
				}
			}
			
			yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeIn());
			UISelection.TryClearHover(this);

			LightGroup defaultLightGroup = UI3D.Instance.DefaultLights;
			LightGroup actionLightGroup = UI3D.Instance.ActionLights;
			actionLightGroup.gameObject.SetActive(true);

			if (defaultLightGroup != null)
			{
				defaultLightGroup.gameObject.SetActive(false);
			}

			// The 3D UI camera swap depends on whether the card table audio listener is assigned.
			if(m_cardTableAudioListener != null)
			{
				m_cardTable3DUICamera.gameObject.SetActive(false);
				m_combat3DUICamera.gameObject.SetActive(true);
			}

			if (CardCamera.Instance)
			{
				CardCamera.Instance.Remove(CardCamera.Instance.EnterCombatCamera, 0f);
			}
		}
		else
		{
			playerOp = Player.Instance.LoadPlayerControllerAsync();
		}

		Player.Instance.InstantiatePlayerCamera();

		if(!Game.IsDevRun)
		{
			// The player camera stays off until LevelTransition has set up the intro camera and
			// waited for the end of a frame.
			PlayerCamera.Instance.Camera.enabled = false;
		}

		if(!Game.IsDevRun && CardCamera.Instance)
		{
			CardCamera.Instance.UsePlayerCamera = true;
		}

		yield return null;

		// Started early so the quest prop loads while singletons and additive levels are set up;
		// awaited further down.
		AssetBundleLoadAssetOperation questProp = null;

		if (LoadQuestPrefab != null)
		{
			questProp = LoadQuestPrefab();
		}

		// Dev runs set the environment here; the normal path does it in LevelTransition after the
		// spawners exist.
		if(Game.IsDevRun)
		{
			yield return StartCoroutine(SetUpLevelEnvironmentState());
		}

		yield return null;

		// CurrentLevel is only available after the scene load above.
		LevelSettings levelSettings = LevelManager.Instance.CurrentLevel.LevelSettings;
		levelSettings.InstantiateSingletons();
		levelSettings.InstantiateGlobalSingletons();

		yield return null;

		levelSettings.LoadAdditiveLevels();
		yield return null;

		loadLevelTimerStart = Time.realtimeSinceStartup;

		// If the asset timer started at 100.0 and this point is reached at 104.5, 4.5 seconds is
		// recorded; waits for the quest prop and player asset come after and are not counted.
		GameState_Level_In.s_lastLevelLoadTime = loadLevelTimerStart - loadAssetTimerStart;
		GameState_Level_In.s_lastLevelLoadedName = LevelManager.Instance.LastLoadedSceneName;

		if (questProp != null)
		{
			yield return questProp;
			LevelProp prop = questProp.GetAsset<LevelProp>();
			Level.Instance.InstantiateEncounterObject(prop);
		}

		// The player controller prefab must finish loading before its component is read below.
		yield return playerOp;

		PlayerController playerPrefab = playerOp.GetAsset<GameObject>().GetComponent<PlayerController>();

		//wait for cached textures
		yield return StartCoroutine(Player.Instance.Customisation.WaitForCache());

		// Created only after the customisation texture cache is ready.
		Player.Instance.InstantiatePlayerController(playerPrefab);

		VsyncManager.SyncToRefreshOverrride = false;
	}

	/// <summary>
	/// Applies the scene's environment state and faction, then waits until any additive environment
	/// load finishes; logs a warning and does nothing when there is no manager.
	/// </summary>
	private IEnumerator SetUpLevelEnvironmentState()
	{
		if(EnvironmentStateManager.Instance != null)
		{
			EnvironmentStateFaction? stateFaction = null;
			if(GetEnvironmentFaction != null)
			{
				stateFaction = GetEnvironmentFaction();
			}
            
			// Precedence: an explicit state type, then a random state if requested, then the first
			// state; null scene data also gives the first state.
			if(m_sceneData != null && m_sceneData.EnvironmentStateType != EnvironmentStateType.None)
			{
				EnvironmentStateManager.Instance.ChangeState(m_sceneData.EnvironmentStateType);
			}
			else if(m_sceneData != null && m_sceneData.RandomEnvironmentStateType)
			{
				EnvironmentStateManager.Instance.SetRandomState();
			}
			else
			{
				EnvironmentStateManager.Instance.SetFirstState();
			}
			
			// Faction is always set, falling back to None when no provider is registered.
			if(stateFaction != null)
			{
				EnvironmentStateManager.Instance.ChangeFaction((EnvironmentStateFaction)stateFaction);
			}
			else
			{
				EnvironmentStateManager.Instance.ChangeFaction(EnvironmentStateFaction.None);
			}

			while(EnvironmentStateManager.Instance.IsLoadingAdditiveState)
			{
				yield return null;
			}
		}
		else
		{
			Debug.LogWarning("Could not set envrionment state, as no EnvironmentStateManager could be found.");
		}
	}

	/// <summary>
	/// Sets up darkening, input lock and spawners, chooses and plays the intro camera, and waits
	/// for the showcase and fades. It then records the intro as played, shows the controller
	/// tutorial if needed and finally returns input to the player.
	/// </summary>
	private IEnumerator LevelTransition()
	{
		m_waitForShowCase = false;
		m_waitingForIntroInput = false;

		bool isTrapLevel = LevelManager.Instance.CurrentLevel.IsTrapLevel;
		MenuManager menuManager = MenuManager.Instance;
		// Fetched before any waiting so it matches the input device active when the transition
		// began.
		Dialogue controllerTutorial = menuManager.GetControlTutorialPrefab(InControl.InputManager.ActiveDevice, Fentera.InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller);

        // Trap levels skip world darkening and the spawn darkening light entirely.
        if (!isTrapLevel)
        {
            WorldDarken worldDarken = PlayerCamera.Instance.gameObject.GetComponent<WorldDarken>();
            worldDarken.enabled = true;
        }

		WorldDarkenLight playerSpawnDarkeningLight = null;

		if (!isTrapLevel)
		{
			GameObject lightGO = new GameObject("Player Spawn Darkening Light");
			lightGO.transform.parent = LevelManager.Instance.CurrentLevel.PlayerSpawn;
			lightGO.transform.localPosition = Vector3.zero;

			playerSpawnDarkeningLight = lightGO.AddComponent<WorldDarkenLight>();
		}

		// Locks UI selection to this state's group and removes the skip object's action, so
		// selection cannot leave the intro; the group is unlocked near the end.
		UISelectableGroup group = GetComponent<UISelectableGroup>();
		if (UISelection.TrySetGroup(group))
		{
			UISelection.LockGroup(group);
			m_skipObject.GetComponent<UISelectable>().SelectAction = null;
		}

		// Sun shafts are turned off during the intro and restored to their earlier state once the
		// camera blend ends.
		SunShafts sunShafts = PlayerCamera.Instance.GetComponent<SunShafts>();
		bool sunShaftState = false;
		if(sunShafts != null)
		{
			sunShaftState = sunShafts.enabled;
			sunShafts.enabled = false;
		}

		yield return null;

		//Determine the "intro" once we know what card/world we are going to - sets everything up
		m_introTransform = null;

		// Default intro camera; trap levels and showcases replace it below.
		AnimatedCamera introAnimatedCamera = m_introCameras.wormholeNormal;
		AnimatedCamera playerCameraParent = null;
        ShowCaseLightRig introLightRig = null;
        
		// Groups combat spawner cards by team, keeping each team's order from
		// Encounter.CombatSpawnerCards.
		Dictionary<TeamType, List<SpawnerCard>> spawnerCardsByTeam = new Dictionary<TeamType, List<SpawnerCard>>();
		foreach(SpawnerCard spawnerCard in Encounter.CombatSpawnerCards)
		{
			if(!spawnerCardsByTeam.ContainsKey(spawnerCard.Team))
			{
				spawnerCardsByTeam.Add(spawnerCard.Team, new List<SpawnerCard>());
			}

			spawnerCardsByTeam[spawnerCard.Team].Add(spawnerCard);
		}
                
		// Trap levels drop any chosen showcase, use the level's own intro camera if it has one,
		// and play the trap music.
		if(isTrapLevel)
		{
			m_playingIntroId = null;
			m_introEquipment = null;
			m_introSpawnerCard = null;
			m_introAIRef = null;

			AnimatedCamera trapCam = LevelManager.Instance.CurrentLevel.IntroCamera;
			if(trapCam != null)
			{
				introAnimatedCamera = trapCam;
			}

			EncounterMusicManager.Instance.LoadMusic(EncounterMusicManager.Instance.TrapDefault, true);
		}
		else
		{
			Fentera.PostProcess.WorldDarken.Instance.FadeIntensity = m_worldDarkenFadeIntensity.friendly;

			if(m_showcaseType != ShowcaseType.None)
			{
				if(m_showcaseType == ShowcaseType.Boss || m_showcaseType == ShowcaseType.Spawner)
				{
					if(m_introSpawnerCard != null)
					{
						if(m_introSpawnerCard.Team == TeamType.Enemy)
						{
							Fentera.PostProcess.WorldDarken.Instance.FadeIntensity = m_worldDarkenFadeIntensity.enemy;
						}

						// The camera from the AI showcase definition becomes the intro camera
						// itself, not a parent, so playerCameraParent is cleared afterwards.
						SetIntroVariables(m_introAIRef, out playerCameraParent, out introLightRig);

						if(playerCameraParent == null)
						{
							playerCameraParent = m_introCameras.spawnerFallback;
						}

						introAnimatedCamera = playerCameraParent;
						playerCameraParent = null;

						if(introLightRig == null)
						{
							introLightRig = m_introCameras.defaultLightRig;
						}
					}
				}
				else if(m_showcaseType == ShowcaseType.Equipment)
				{
					if(m_introEquipment != null)
					{
						// Handedness or slot picks a default camera and light rig, and the
						// equipment's own ShowCaseDefinition overrides each one it supplies.
						SetIntroVariables(m_introEquipment, ref playerCameraParent, ref m_playerShowCaseAnim, ref introLightRig);

						introAnimatedCamera = playerCameraParent;
						playerCameraParent = null;

						ShowCaseDefinition showCaseDef = m_introEquipment.Equipment.ResolveIntro();
						if(showCaseDef != null)
						{
							AnimatedCamera animatedCamera;
							ShowCaseLightRig lightRig;
							showCaseDef.GetVariables(m_introEquipment, out animatedCamera, out lightRig);
							if(animatedCamera != null)
							{
								introAnimatedCamera = animatedCamera;
							}

							if(lightRig != null)
							{
								introLightRig = lightRig;
							}
						}
						
				        // Makes the player's running spawn action use the showcase spawn
				        // animations; this expects an ActionSpawn already running on the player.
				        Actor player = PlayerController.Instance.GetComponent<Actor>();
				        ActionSpawn action = player.GetRunningAction<ActionSpawn>();
				        action.SetSpawnAnims();
					}
				}
			}

			// The intro AI's music wins over the default combat music when it is set.
			string playMusic = EncounterMusicManager.Instance.CombatDefault;

			if(m_introAIRef != null && !string.IsNullOrEmpty(m_introAIRef.Music))
			{
				playMusic = m_introAIRef.Music;
			}

			EncounterMusicManager.Instance.LoadMusic(playMusic, true);
		}

		List<SpawnerInfo> spawnerInfos = new List<SpawnerInfo>();
		foreach(KeyValuePair<TeamType, List<SpawnerCard>> pair in spawnerCardsByTeam)
		{
			List<SpawnerInfo> localSpawnerInfo = new List<SpawnerInfo>();

			List<SpawnerCard> spawners = pair.Value;
			for(int i = 0; i < spawners.Count; i++)
			{
				SpawnerCard spawnerCard = spawners[i];
				localSpawnerInfo.Add(new SpawnerInfo 
				{ 
					Card = spawnerCard, 
					Team = pair.Key, 
					Index = i,
				});
			}

			// The intro spawner is moved to the front of its team, so it gets LocationIndex 0. For
			// cards A, B, C with C as intro, the order becomes C, A, B with LocationIndex 0, 1, 2,
			// while Index stays 2, 0, 1.
			if(m_introSpawnerCard != null && spawners.Contains(m_introSpawnerCard))
			{
				for(int i = 0; i < localSpawnerInfo.Count; i++)
				{
					SpawnerInfo spawnerInfo = localSpawnerInfo[i];
					if(spawnerInfo.Card == m_introSpawnerCard)
					{
						localSpawnerInfo.Remove(spawnerInfo);
						localSpawnerInfo.Insert(0, spawnerInfo);
						break;
					}
				}
			}

			for(int i = 0; i < localSpawnerInfo.Count; i++)
			{
				localSpawnerInfo[i].LocationIndex = i;
			}

			spawnerInfos.AddRange(localSpawnerInfo);
		}

		// Also sets where the title effect, light rig and camera are anchored.
		m_introTransform = CreateSpawners(spawnerInfos, m_introSpawnerCard);

		if(m_playingIntroId != null)
		{
			Debug.Log("Playing intro showcase moment id '" + m_playingIntroId + "'");
		}
		else
		{
			Debug.Log("No intro showcase - playing default combat intro");
		}

		// The rig goes at the intro transform or player spawn, clamped to the nav mesh. It starts
		// hidden unless an equipment intro is playing, and the title or light-rig callback shows
		// it.
		m_introLightRigInstance = null;
		if(introLightRig != null)
		{
			Transform spawnLocation = m_introTransform != null ? m_introTransform : LevelManager.Instance.CurrentLevel.PlayerSpawn;
			PhysicsUtils.ClampTransformYToNavMesh(spawnLocation);
			m_introLightRigInstance = ObjectUtils.Instantiate(introLightRig, spawnLocation, true);
			if(m_introEquipment == null)
			{
				m_introLightRigInstance.gameObject.SetActive(false);
				m_introLightRigInstance.Hide();
			}
		}

		// Runs after the spawners are created and before the wormhole fades out onto the level.
		yield return StartCoroutine(SetUpLevelEnvironmentState());
		yield return StartCoroutine(UI3D.Instance.FadeMeshWormholeOut(PlayerCamera.Instance.CameraFadeComponent, false));

		ResetCards();
		
		// Non-trap levels always treat the camera as first person. A trap level does so only when
		// it kept the default wormhole camera, so a trap level's own intro camera keeps its own
		// transform and is not reparented.
		bool isFirstPerson = !isTrapLevel || introAnimatedCamera == m_introCameras.wormholeNormal;

		AnimatedCamera playerCamObject = Instantiate(introAnimatedCamera);
		if(isFirstPerson)
		{
			playerCamObject.transform.parent = m_introTransform != null ? m_introTransform : LevelManager.Instance.CurrentLevel.PlayerSpawn;
			playerCamObject.transform.localPosition = Vector3.zero;
			playerCamObject.transform.localRotation = Quaternion.identity;
		}
		StartCoroutine(playerCamObject.Play(this));
		
		if(isFirstPerson)
		{
			PhysicsUtils.ClampTransformYToNavMesh(playerCamObject.transform.parent);
		}

		// The player camera blends from the intro camera; with InstantBlend on, the first switch
		// is a cut.
		PlayerCamera.Instance.SetBlendFrom(playerCamObject);
		PlayerCamera.Instance.InstantBlend = true;

		// If Time.time is 10 and UnitAnimationStartTime is 2, the showcase spawn gate opens at 12
		// in the wait loop below.
		float animationStartTime = Time.time + playerCamObject.UnitAnimationStartTime;

		// A title time above zero schedules the showcase title and also makes the wait loop below
		// hold until the player gives input.
		if(playerCamObject.ShowTitleTime > 0f)
		{
			Invoke("OnShowCaseTitle", playerCamObject.ShowTitleTime);
		}

		if(playerCamObject.ShowLightRigTime > 0f)
		{
			Invoke("OnShowCaseLightRig", playerCamObject.ShowLightRigTime);
		}

		// Trap levels and cameras that have their own focal override leave the focal point alone;
		// otherwise it is cleared near the end.
		bool useFocalPointOverride = !isTrapLevel && !playerCamObject.HasFocalOverride;
		if(useFocalPointOverride)
		{
			Fentera.Cameras.PlayerCamera.Instance.FocalPointTransformOverride = isFirstPerson ? playerCamObject.transform.parent : playerCamObject.transform;
		}

		if(CombatEncounter.Instance != null && CombatEncounter.OnTransitionIn != null)
		{
			CombatEncounter.OnTransitionIn(CombatEncounter.Instance);
		}

		// A zero start time opens the showcase spawn gate straight away.
		if(playerCamObject != null && playerCamObject.UnitAnimationStartTime == 0.0f)
		{
			m_startShowCaseSpawn = true;
		}

		// Enabling the player camera only after the frame ends keeps the first rendered frame on
		// the already placed intro camera.
		yield return new WaitForEndOfFrame();
		PlayerCamera.Instance.Camera.enabled = true;

		// Waits until the player actor has a running ActionSpawn and tells it to spawn everything.
		yield return StartCoroutine(LevelTransition_Player());
		
		//Wait for showcase
		if(playerCamObject != null)
		{
			// Set before the title appears, so the loop waits through the title delay and then for
			// OnShowcaseInput.
			m_waitingForIntroInput = playerCamObject.ShowTitleTime > 0f;
			m_waitForShowCase = m_waitingForIntroInput;

			while(playerCamObject.AnimationClipPlaying || 
				  m_waitingForIntroInput)
			{
				if(!m_startShowCaseSpawn && Time.time >= animationStartTime)
				{
					m_startShowCaseSpawn = true;
				}
				yield return null;
			}
		}

		//End showcase
		if(m_showcaseMenuTriggered)
		{
			// Hides the showcase input, pops the showcase menu, retrying each frame until that
			// succeeds, then resets the showcase UI.
			m_uiShowcase.HideInput();

			while(!MenuManager.Instance.Pop(m_showcaseMenu.Priority))
			{
				yield return null;
			}
			
			m_uiShowcase.ResetShowcase();
		}

		// Swaps the primary menu for the play menu, retrying each pop and push every frame until
		// MenuManager accepts it.
		if(!Game.IsDevRun)
		{
			while(!MenuManager.Instance.Pop(MenuManager.StackPriority.Primary))
			{
				yield return null;
			}
			
			while(!MenuManager.Instance.Push(m_playMenu))
			{
				yield return null;
			}
		}

		// The fade to black covers the cut out of any showcase, including a spawner intro whose id
		// was not set.
		bool doFade = !string.IsNullOrEmpty(m_playingIntroId) || m_introSpawnerCard != null;
		float waitTime = 0.0f;
		if(doFade)
		{
			// FadeToBlack returns its duration, which is added to the current time to get the end
			// of the wait.
			waitTime = Time.time + UI3D.Instance.FadeToBlack(true);
			while(Time.time < waitTime)
			{
				yield return null;
			}

			m_waitForShowCase = false;
		}

		// Opened here even if the camera never reached its start time, so showcase spawns cannot
		// stay blocked.
		m_startShowCaseSpawn = true;
		m_introAIRef = null;
		m_introEquipment = null;

		// Sun shafts and the stop-spawn triggers wait until the player camera has finished
		// blending away from the intro.
		while(PlayerCamera.Instance.IsActiveCameraBlending)
		{
			yield return null;
		}

		if(sunShafts != null)
		{
			sunShafts.enabled = sunShaftState;
		}
        
		//Perform the player animation once the camera blend is finished
		if(!string.IsNullOrEmpty(m_playerShowCaseAnim))
		{
			// An equipment intro stops the player's spawn animation; otherwise a faded AI intro
			// stops every running AI spawn action.
			StopPlayerSpawn();
		}
		else if(doFade)
		{
			StopAISpawn();
		}

		yield return null;

		// The intro light rig is removed only after the blend and stop-spawn steps.
		if(m_introLightRigInstance != null)
		{
			ObjectUtils.Destroy(m_introLightRigInstance.gameObject);
			m_introLightRigInstance = null;
		}

		if(!isTrapLevel)
		{
			// On non-trap levels the spawn light fades up while the world darkening fades out over
			// three seconds.
			playerSpawnDarkeningLight.StartCoroutine(playerSpawnDarkeningLight.FadeTo(1f, 30f));

			if(Fentera.PostProcess.WorldDarken.Instance)
			{
				Fentera.PostProcess.WorldDarken.Instance.StartCoroutine(Fentera.PostProcess.WorldDarken.Instance.FadeOut(3.0f, true));
			}
		}

		// Record the played intro
		KeyData kd = ProfileManager.Instance.Profile.KeyData;
		// Writing the key makes GetIntroId return null for this intro next time. A boss without
		// ShowBossOnce is still shown again, because CheckBossIntro ignores the key then.
		if(!string.IsNullOrEmpty(m_playingIntroId))
		{
			Debug.Log("Recording intro showcase moment id '" + m_playingIntroId + "' as played");
			RecordPlayedIntro(kd, m_playingIntroId);
		}

		m_playingIntroId = null;
		m_startSpawn = true;

		// Turns off the geometry kept only for the transition.
		Fentera.Environment.TransitionOnlyGeometry.SetActive(false);

		if(doFade)
		{
			// For a fade lasting one second the wait is 0.75 seconds.
			waitTime = Time.time + UI3D.Instance.FadeToBlack(false) - 0.25f; // - 0.25 so we don't get a full black screen fetween 3D and ui
			while(Time.time < waitTime)
			{
				yield return null;
			}
		}

		// Hook fired once the fade back from black has nearly finished, before the tutorial check.
		if(CombatEncounter.Instance != null && 
		   CombatEncounter.OnTransitionInComplete != null)
		{
			CombatEncounter.OnTransitionInComplete(CombatEncounter.Instance);
		}

		yield return new WaitForSeconds(1f);

		// The stack is read before the tutorial is shown; the wait below covers any dialogue on
		// it, tutorial or not.
		MenuStack dialogueStack = menuManager.GetStack(MenuManager.StackPriority.Dialogue);
		if(controllerTutorial != null &&
			(controllerTutorial.UIPrefab as UIDynamicControllerDialogue).ShouldShow)
		{
			yield return new WaitForSeconds(0.4f);
			CombatEncounter.Instance.AllowInput = false;
			Dialogue.Show(controllerTutorial);
		}

		//Wait for all the diag and anything else to complete
		while(dialogueStack.Stack.Count > 0)
		{
			// Input, selection and combat music stay off until every dialogue on the stack has
			// closed.
			yield return null;
		}
		
		// Background music.
		EncounterMusicManager.Instance.StartCombatMusic();

        // Returns input to the player, which was turned off when the tutorial was shown, and
        // releases the selection lock taken at the start.
        CombatEncounter.Instance.AllowInput = true;
		UISelection.UnlockGroup(group);
		UISelection.TryClearHover(group);
		UISelection.BlockSelection(this);

		if(Voice.Instance != null)
		{
			Voice.Instance.PostTrigger(Voice.Trigger.CombatStart);
		}

		if(useFocalPointOverride)
		{
			Fentera.Cameras.PlayerCamera.Instance.FocalPointTransformOverride = null;
		}
		m_introSpawnerCard = null;

		// Cancels title or light-rig callbacks that have not fired yet, so they cannot show UI
		// after the intro has ended.
		CancelInvoke("OnShowCaseTitle");
		CancelInvoke("OnShowCaseLightRig");

		yield return null;
		// InstantBlend stays on until one frame after input returns, then normal camera blending
		// resumes.
		Fentera.Cameras.PlayerCamera.Instance.InstantBlend = false;

		if(PerformanceAnalytics.Instance)
		{
			PerformanceAnalytics.Instance.BeginProfiling(LevelManager.Instance.LastLoadedSceneName);
		}
	}

	/// <summary>
	/// Creates a spawner for each info in order and links it to its card. It returns the transform
	/// the intro should focus on, or null when no info's card is the intro card. It also adds
	/// darkening lights to enemy and intro spawns.
	/// </summary>
	private Transform CreateSpawners(List<SpawnerInfo> a_spawnerInfos, SpawnerCard a_introCard)
	{
		Transform introTransform = null;
		for(int i = 0; i < a_spawnerInfos.Count; i++)
		{
			SpawnerInfo spawnerInfo = a_spawnerInfos[i];
			AISpawner spawner = CombatEncounter.Instance.CreateSpawner(spawnerInfo);
			// Each card keeps a reference to its spawner through ActiveSpawner.
			spawnerInfo.Card.ActiveSpawner = spawner;

			bool isIntro = spawnerInfo.Card == a_introCard;
			if(isIntro)
			{
				introTransform = spawner.transform;
				spawner.SpecialRef = m_introAIRef;
				// Looks for the template whose Ref is the intro AI; when that is not template 0,
				// its Source is swapped with template 0's so the intro AI uses the first source.
				for(int t = 0; t < spawner.Templates.Length; t++)
				{
					AISpawner.Template template = spawner.Templates[t];
					if(template.Ref == m_introAIRef)
					{
						if(t > 0)
						{
							Transform source = spawner.Templates[t].Source;
							spawner.Templates[t].Source = spawner.Templates[0].Source;
							spawner.Templates[0].Source = source;
						}
						// Focus moves from the spawner to the matched template's Source; with no
						// match it stays the spawner's transform.
						introTransform = template.Source;
						break;
					}
				}
			}

			if(Fentera.PostProcess.WorldDarken.Instance)
			{
				// Friendly spawners get no darkening light unless they are the intro; lights are
				// only made when WorldDarken exists.
				if(spawnerInfo.Team == TeamType.Enemy || isIntro)
				{
					Transform spawnPoint = LevelManager.Instance.CurrentLevel.GetSpawner(spawnerInfo.Team, spawnerInfo.Index);
					GameObject lightGO = new GameObject("Enemy Spawn Darkening Light");
					lightGO.transform.parent = (introTransform != null && isIntro) ? introTransform : spawnPoint;
					lightGO.transform.localPosition = Vector3.zero;
					WorldDarkenLight darkenLight = lightGO.AddComponent<WorldDarkenLight>();
					// Strength 1 for the intro spawner, 0.2 for the other enemy spawners.
					darkenLight.Strength = isIntro ? 1f : 0.2f;
				}
			}
		}

		return introTransform;
	}

	/// <summary>
	/// Waits each frame until the player actor has an ActionSpawn running, then calls SpawnAll on
	/// it and yields one more frame.
	/// </summary>
	private IEnumerator LevelTransition_Player()
	{
		Actor playerActor = PlayerController.Instance.GetComponent<Actor>();

		while(playerActor.GetRunningAction<ActionSpawn>() == null)
		{
			yield return null;
		}

		ActionSpawn spawnInAction = playerActor.GetRunningAction<ActionSpawn>();
		spawnInAction.SpawnAll();
		yield return null;
	}

	/// <summary>
	/// Fires the StopSpawn animator trigger on the player; does nothing when there is no
	/// PlayerController.
	/// </summary>
	private void StopPlayerSpawn()
	{
		PlayerController playerController = PlayerController.Instance;
		if(playerController != null)
		{
			playerController.Animator.Trigger("StopSpawn");
		}
	}

	/// <summary>
	/// Calls StopSpawn on every actor that has an ActionSpawnAI running; other actors are
	/// untouched.
	/// </summary>
	private void StopAISpawn()
	{
		List<Actor> actors = ActorManager.Instance.Actors;
		for(int i = 0; i < actors.Count; ++i)
		{
			Actor actor = actors[i];
			
            ActionSpawnAI spawnInAction = actor.GetRunningAction<ActionSpawnAI>();
			
			if(spawnInAction != null)
			{
				spawnInAction.StopSpawn();
			}
		}
	}
	/// <summary>
	/// Picks at most one showcase in priority order: boss, then spawner, then equipment. Equipment
	/// is only considered once the profile's ethnicity customisation is set; with no match every
	/// intro field stays cleared and the type is None.
	/// </summary>
	private void DetermineShowcase()
	{
		m_introAIRef = null;
		m_playingIntroId = null;
		m_introEquipment = null;
		m_introSpawnerCard = null;
		m_showcaseType = ShowcaseType.None;

		Dictionary<TeamType, List<SpawnerCard>> spawnerCardsByTeam = new Dictionary<TeamType, List<SpawnerCard>>();
		foreach(SpawnerCard spawnerCard in Encounter.CombatSpawnerCards)
		{
			if(!spawnerCardsByTeam.ContainsKey(spawnerCard.Team))
			{
				spawnerCardsByTeam.Add(spawnerCard.Team, new List<SpawnerCard>());
			}
			spawnerCardsByTeam[spawnerCard.Team].Add(spawnerCard);
		}
			
		KeyData kd = ProfileManager.Instance.Profile.KeyData;

		// The getters fill m_playingIntroId through ref and set m_introAIRef as they go.
		m_introSpawnerCard = GetBossIntro(ref m_playingIntroId, kd, spawnerCardsByTeam);
		if(m_introSpawnerCard != null)
		{
			m_showcaseType = ShowcaseType.Boss; 
			m_showcaseTitleTrigger = "showcase_title_boss";

			return;
		}

		m_introSpawnerCard = GetSpawnerIntro(ref m_playingIntroId, kd, spawnerCardsByTeam);
		if(m_introSpawnerCard != null)
		{
			m_showcaseType = ShowcaseType.Spawner; 
			// A companion on the player team gets the companion title effect; any other team gets
			// the enemy title.
			m_showcaseTitleTrigger = m_introSpawnerCard.Team == TeamType.Player ? "showcase_title_companion" : "showcase_title_enemy";
			return;
		}
		
		if (ProfileManager.Instance.Profile.CustomisationData.EthnicitySet)
		{
             m_introEquipment = GetEquipmentIntro(ref m_playingIntroId, kd);
             if (m_introEquipment != null)
			{
				m_showcaseType = ShowcaseType.Equipment;
				m_showcaseTitleTrigger = "showcase_title_equipment";
				return;
			}
		}
	}

	/// <summary>
	/// Scans enemy monster cards from last to first, so the last qualifying monster in the list
	/// wins; returns null when none has a boss template that CheckBossIntro accepts.
	/// </summary>
	private SpawnerCard GetBossIntro(ref string a_introId, KeyData a_keyData, Dictionary<TeamType, List<SpawnerCard>> spawnerCardsByTeam)
	{
		foreach(KeyValuePair<TeamType, List<SpawnerCard>> spawnerPair in spawnerCardsByTeam)
		{
			// enemies
			if(spawnerPair.Key == TeamType.Enemy)
			{
				List<SpawnerCard> spawners = spawnerPair.Value;
				for(int i = spawners.Count - 1; i >= 0; i--)
				{
					MonsterCard monsterCard = spawners[i] as MonsterCard;
					AIRef aiRef = null;
					if(monsterCard != null && 
							CheckBossIntro(ref aiRef, a_keyData, monsterCard))
					{
                        a_introId = INTRO_MONSTER_PREFIX + aiRef.Id;
						m_introAIRef = aiRef;
						return monsterCard;
					}
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Resolves the AI's showcase definition and reads the camera and light rig for
	/// m_introSpawnerCard; either output may be null, which LevelTransition replaces with the
	/// fallbacks.
	/// </summary>
	private void SetIntroVariables(AIRef a_aiRef, out AnimatedCamera a_introCamera, out ShowCaseLightRig a_lightRig)
	{
		ShowCaseDefinition aiShowCaseDef = a_aiRef.ResolveIntro();
		aiShowCaseDef.GetVariables(m_introSpawnerCard, out a_introCamera, out a_lightRig);
	}

	/// <summary>
	/// Three passes, each scanning from last to first: player companions, then enemy monsters
	/// matching the combined creature flags, then any enemy monster. The first card with an
	/// unplayed, unskipped intro wins; failed checks leave a_introId null.
	/// </summary>
	private SpawnerCard GetSpawnerIntro(ref string a_introId, KeyData a_keyData, Dictionary<TeamType, List<SpawnerCard>> spawnerCardsByTeam)
	{
		//players first
		foreach(KeyValuePair<TeamType, List<SpawnerCard>> spawnerPair in spawnerCardsByTeam)
		{
			// player companions
			if(spawnerPair.Key == TeamType.Player)
			{
				List<SpawnerCard> spawners = spawnerPair.Value;
				for(int i = spawners.Count - 1; i >= 0; i--)
				{
					CompanionCard companionCard = spawners[i] as CompanionCard;
					if(companionCard != null)
					{
						AIRef aiRef = null;
						a_introId = GetIntroId(ref aiRef, a_keyData, companionCard);
						if(a_introId != null)
						{
							m_introAIRef = aiRef;
							return spawners[i];
						}
					}
				}
			}
		}

		//enemies companions names
		foreach(KeyValuePair<TeamType, List<SpawnerCard>> spawnerPair in spawnerCardsByTeam)
		{
			if(spawnerPair.Key == TeamType.Enemy)
			{
				List<SpawnerCard> spawners = spawnerPair.Value;
				for(int i = spawners.Count - 1; i >= 0; i--)
				{
					MonsterCard monsterCard = spawners[i] as MonsterCard;
					// The flags are combined with bitwise OR and passed in one call, so
					// ContainsCreatureType decides how the combination is matched.
					if(monsterCard != null && 
							monsterCard.ContainsCreatureType(CreatureType.Ogre | CreatureType.Mage | CreatureType.Necromancer | CreatureType.Wraith))
					{
						AIRef aiRef = null;
						a_introId = GetIntroId(ref aiRef, a_keyData, monsterCard);
						if(a_introId != null)
						{
							m_introAIRef = aiRef;
							return monsterCard;
						}
					}
				}
			}
		}
		
		//enemies companions general
		foreach(KeyValuePair<TeamType, List<SpawnerCard>> spawnerPair in spawnerCardsByTeam)
		{
			if(spawnerPair.Key == TeamType.Enemy)
			{
				List<SpawnerCard> spawners = spawnerPair.Value;
				for(int i = spawners.Count - 1; i >= 0; i--)
				{
					MonsterCard monsterCard = spawners[i] as MonsterCard;
					if(monsterCard != null)
					{
						AIRef aiRef = null;
						a_introId = GetIntroId(ref aiRef, a_keyData, monsterCard);
						if(a_introId != null)
						{
							m_introAIRef = aiRef;
							return monsterCard;
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Only the weapon slot, then the shield slot, are checked for an equipment intro.
	/// </summary>
	private EquipmentCard GetEquipmentIntro(ref string a_introId, KeyData a_keyData)
	{
		EquipmentCard equipmentCard = null;

		// Weapon
		if(TryGetEquipmentIntro(ref a_introId, a_keyData, Equipment.EquipmentType.Weapon, out equipmentCard))
		{
			return equipmentCard;
		}

		// Shield
		if(TryGetEquipmentIntro(ref a_introId, a_keyData, Equipment.EquipmentType.Shield, out equipmentCard))
		{
			return equipmentCard;
		}

		return null;
	}

	/// <summary>
	/// Fetches the equipped card for the slot and accepts it only when its intro is neither skipped
	/// nor already played; a_card keeps the equipped card even when it returns false.
	/// </summary>
	private bool TryGetEquipmentIntro(ref string a_introId, KeyData a_keyData, Equipment.EquipmentType a_type, out EquipmentCard a_card)
	{
		a_card = Inventory.GetEquippedCard(Player.Instance.InventoryData, a_type);

		if(a_card != null)
		{
			a_introId = GetIntroId(a_keyData, a_card);

			if(a_introId != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Picks the intro camera, light rig and spawn animation by equipment slot. Other slots leave
	/// the ref values unchanged. For weapons, the values are set by handedness.
	/// </summary>
	private void SetIntroVariables(EquipmentCard a_card, ref AnimatedCamera a_unitCamera, ref string a_animation, ref ShowCaseLightRig a_lightRig)
	{
		switch(a_card.EquipmentCategory)
		{
			case Equipment.EquipmentType.Weapon:
				WeaponRef weapon = a_card.Equipment as WeaponRef;
				if(weapon != null)
				{
					switch(weapon.Handedness)
					{
						case Handedness.OneHanded:
							a_unitCamera = m_introCameras.playerSword;
							a_lightRig = m_introCameras.playerSwordLightRig;
							break;
						case Handedness.TwoHanded:
							a_unitCamera = m_introCameras.playerTwoHanded;
							a_lightRig = m_introCameras.playerTwoHandedLightRig;
							break;
						case Handedness.DualWielding:
							a_unitCamera = m_introCameras.playerDualWield;
							a_lightRig = m_introCameras.playerDualWieldLightRig;
							break;
					}
				}
				// A weapon whose handedness matched no case, or that is not a WeaponRef, logs an
				// error and falls back to the sword camera and rig.
				if(a_unitCamera == null)
				{
					Debug.LogError(a_card + " handedness is not setup correctly for intro showcase moments.");
					a_unitCamera = m_introCameras.playerSword;
					a_lightRig = m_introCameras.playerSwordLightRig;
				}
				a_animation = ActionSpawn.SPAWN_WEAPON;
				break;
			case Equipment.EquipmentType.Shield:
				a_unitCamera = m_introCameras.playerShield;
				a_lightRig = m_introCameras.playerShieldLightRig;
				a_animation = ActionSpawn.SPAWN_SHIELD;
				break;
			case Equipment.EquipmentType.Helm:
				a_unitCamera = m_introCameras.playerHelm;
				a_lightRig = m_introCameras.playerHelmLightRig;
				a_animation = ActionSpawn.SPAWN_HELM;
				break;
			case Equipment.EquipmentType.Armour:
				a_unitCamera = m_introCameras.playerArmor;
				a_lightRig = m_introCameras.playerArmorLightRig;
				a_animation = ActionSpawn.SPAWN_ARMOR;
				break;
		}
	}

	/// <summary>
	/// a_aiRef ends as the Ref of the last template in the companion's prefab. Brimstone companions
	/// ignore the played key, so their intro can repeat.
	/// </summary>
	private string GetIntroId(ref AIRef a_aiRef, KeyData a_keyData, CompanionCard a_card)
	{
		foreach(AISpawner.Template template in a_card.AISpawnerPrefab.Templates)
		{
			a_aiRef = template.Ref;
		}

        if(a_aiRef.SkipIntro)
        {
            return null;
        }

		string introId = INTRO_COMPANION_PREFIX + a_aiRef.ShowcaseId;
		if(a_card.Rarity == CardRarity.Brimstone)
		{
			return introId;
		}
		return GetIntroId(a_keyData, introId);
	}

	/// <summary>
	/// Builds the INTRO_EQ_ key from the card's ShowcaseId unless the equipment skips its intro.
	/// </summary>
	private string GetIntroId(KeyData a_keyData, EquipmentCard a_card)
	{
		if(a_card.Equipment.SkipIntro)
		{
			return null;
		}

		return GetIntroId(a_keyData, INTRO_EQUIPMENTCARD_PREFIX + a_card.ShowcaseId);
	}

	/// <summary>
	/// Returns the key of the first template in order that neither skips its intro nor has been
	/// played, and sets a_aiRef to that template's Ref; returns null and leaves a_aiRef untouched
	/// otherwise.
	/// </summary>
	private string GetIntroId(ref AIRef a_aiRef, KeyData a_keyData, MonsterCard a_card)
	{
		foreach(AISpawner.Template template in a_card.AISpawnerPrefab.Templates)
		{
			string introId = INTRO_MONSTER_PREFIX + template.Ref.ShowcaseId;
			if(!template.Ref.SkipIntro)
			{
				if(GetIntroId(a_keyData, introId) != null)
				{
					a_aiRef = template.Ref;
					return introId;
				}
			}
		}

		return null;
	}

	// Boss can be a one time intro showcase
	private bool CheckBossIntro(ref AIRef a_aiRef, KeyData a_keyData, MonsterCard a_card)
	{
		// Only templates flagged Boss count. A boss without ShowBossOnce is accepted every time;
		// one with it is accepted only until its key is recorded as played.
		foreach(AISpawner.Template template in a_card.AISpawnerPrefab.Templates)
		{
			string introId = INTRO_MONSTER_PREFIX + template.Ref.ShowcaseId;
			if(template.Ref.Boss)
			{
				if(!template.Ref.ShowBossOnce || GetIntroId(a_keyData, introId) != null)
				{
					a_aiRef = template.Ref;
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// A key stored as 1 means the intro was already played and gives null; any other stored value
	/// returns the key itself.
	/// </summary>
	private string GetIntroId(KeyData a_keyData, string a_id)
	{
		return a_keyData.GetInt(a_id) == 1 ? null : a_id;
	}
	
	/// <summary>
	/// Marks the key as played, which makes the GetIntroId check above return null for it from then
	/// on.
	/// </summary>
	private void RecordPlayedIntro(KeyData a_keyData, string a_id)
	{
		a_keyData.SetInt(a_id, 1);
	}

	/// <summary>
	/// Fired once by Invoke at the camera's ShowTitleTime. It plays the title effect at the intro
	/// location, pushes the showcase menu, fills it from the AI or equipment and waits for input.
	/// It also reveals the light rig if it is still hidden.
	/// </summary>
	public void OnShowCaseTitle()
	{
		if(!m_showcaseMenuTriggered)
		{
			m_showcaseMenuTriggered = true;
			m_waitForShowCase = true;
			m_waitingForIntroInput = true;

			// With no title trigger, the menu and input are still shown.
			if(!string.IsNullOrEmpty(m_showcaseTitleTrigger))
			{
				Transform spawner = m_introTransform != null ? m_introTransform : LevelManager.Instance.CurrentLevel.PlayerSpawn;
				UIManager.Instance.TriggerEffect(m_showcaseTitleTrigger, new EffectContext()
				{
					Position = spawner.position,
					Rotation = spawner.rotation,
					Transform = spawner,
				});
			}

			MenuManager.Instance.Push(m_showcaseMenu);

			// The AI reference takes precedence; the equipment is shown only when no AI intro is
			// set.
			if(m_introAIRef != null)
			{
				m_uiShowcase.Set(m_introAIRef);
			}
			// Equipment
			else if(m_introEquipment != null)
			{
				m_uiShowcase.Set(m_introEquipment);
			}

			// OnShowcaseInput clears the input wait that holds LevelTransition's showcase loop.
			m_uiShowcase.ShowInput(OnShowcaseInput);
			
			if(m_introLightRigInstance != null && !m_introLightRigInstance.gameObject.activeSelf)
			{
				m_introLightRigInstance.gameObject.SetActive(true);
				m_introLightRigInstance.Show();
			}
		}
	}

	/// <summary>
	/// Fired by Invoke at the camera's ShowLightRigTime; reveals the rig only if it exists and is
	/// still inactive, so an earlier reveal by the title is not repeated.
	/// </summary>
	public void OnShowCaseLightRig()
	{
		if(m_introLightRigInstance != null && !m_introLightRigInstance.gameObject.activeSelf)
		{
			m_introLightRigInstance.gameObject.SetActive(true);
			m_introLightRigInstance.Show();
		}
	}

	private void OnShowcaseInput()
	{
		m_waitingForIntroInput = false;
	}

	public bool Skip
	{
		get
		{
			return m_skip;
		}
	}

	/// <summary>
	/// Waits up to a_time seconds of scaled time and ends early on the first frame after m_skip is
	/// set; a zero or negative time returns without waiting.
	/// </summary>
	public IEnumerator WaitForSeconds(float a_time)
	{
		float startTime = Time.time;
		while(!m_skip && Time.time - startTime < a_time)
		{
			yield return null;
		}
	}

	/// <summary>
	/// False while a showcase title is waiting for input or before the fade to black finishes.
	/// </summary>
	public bool CanProceed
	{
		get
		{
			return !m_waitForShowCase;
		}
	}

	/// <summary>
	/// Always reports Main; assignments are ignored.
	/// </summary>
	public SelectionCategory SelectionCategory
	{
		get
		{
			return SelectionCategory.Main;
		}
		set
		{
		}
	}
}
