/*
 * A trial card that holds an Adventure and a faction, supplies adventure sting names and voice
 * clips, and adds the adventure and its optional setup encounter to the base class's task-holder
 * and card-holder enumerations. Equipping on activation runs as a chain of callbacks: zoom in
 * unless already zoomed, equip into the encounter container, play sting and music, begin the
 * adventure, fire the card event and then the simple event, and finally deal the card to the
 * player trial deck before calling the caller's callback. Adventure state is saved and loaded
 * through SaveAdventure and LoadAdventure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using Fentera;
using Action = System.Action;
using Fentera.Data;

public class AdventureCard : TrialCard
{
	// Data
	[SerializeField] Adventure m_adventure;
	[SerializeField] CreatureType m_faction;

	// Voice
	[SerializeField] VoiceClip m_startVoiceClip;
	[SerializeField] VoiceClip m_successVoiceClip;


	// Public

	public override CardType CardType
	{
		get { return global::CardType.Adventure; }
	}

	public override IStringLibraryReader CardTypeString
	{
		get { return GlobalStrings.Instance.Adventure; }
	}

	protected override string StartSting
	{
		get { return "sting_adventure_trial_start"; }
	}

	protected override string ResolveSting
	{
		get { return "sting_adventure_trial_resolve"; }
	}

	protected override string SuccessSting
	{
		get { return "sting_adventure_trial_success"; }
	}

	protected override string FailureSting
	{
		get { return "sting_adventure_trial_failure"; }
	}

	public Adventure Adventure
	{
		get { return m_adventure; }
	}

	public CreatureType Faction
	{
		get { return m_faction; }
	}

	public VoiceClip StartVoiceClip
	{
		get { return m_startVoiceClip; }
	}

	public VoiceClip SuccessVoiceClip
	{
		get { return m_successVoiceClip; }
	}

	public override CardData Save()
	{
		AdventureCardData data = new AdventureCardData(base.Save());

		return data;
	}


	// Protected

	protected override IEnumerable<ITaskHolderProxy> EnumerateTaskHolderProxies()
	{
		foreach(var taskHolder in base.EnumerateTaskHolderProxies())
			yield return taskHolder;

		// Encounter
		Encounter encounter = this.Adventure.SetupEncounterPrefab;
		if(encounter != null)
			yield return encounter;
	}

	protected override IEnumerable<ICardHolder> EnumerateCardHolders()
	{
		foreach(var cardHolder in base.EnumerateCardHolders())
			yield return cardHolder;

		// Adventure
		yield return this.Adventure;
	}

	protected override IEnumerable<ICardHolderProxy> EnumerateCardHolderProxies()
	{
		foreach(var cardHolder in base.EnumerateCardHolderProxies())
			yield return cardHolder;

		// Encounter
		Encounter encounter = this.Adventure.SetupEncounterPrefab;
		if(encounter != null)
			yield return encounter;
	}


	// Implementation

	public Fentera.Data.AdventureData SaveAdventure()
	{
		return this.Adventure.Save();
	}

	public void LoadAdventure(Fentera.Data.AdventureData a_adventureData)
	{
		this.Adventure.Load(a_adventureData);
	}

	protected override void RunTrialStart_OnBegin(Action<Trial, TrialCard> a_callback)
	{
		this.Trial.StartTrial(this, false, a_callback);
	}

	protected override void RunTrialStart_Complete(Action a_callback)
	{
		a_callback();
	}

	protected override void PostResolveVoiceTrigger(Trial a_trial)
	{
		// Trigger Success Voice
		if(a_trial.Status != global::Trial.StatusType.Failure)
		{
			Voice.Instance.PostTrigger(Voice.Trigger.AdventureSuccess, a_trial);
		}
	}
	
	protected override void OnActivate_Equip(Action<Card> a_callback)
	{
		CardZoom cardZoom = UI3D.Instance.CardZoom;

		// The card is zoomed first unless it already sits in the zoom container.
		if(this.Container != cardZoom.Container)
		{	// Need to Zoom in on the card first
			CardZoom.ZoomData zoomData = new CardZoom.ZoomData()
			{
				Card = this,
				ConfirmAction = c => this.OnActivate_ConfirmEquip(c as AdventureCard, a_callback),
				InfoPanel = UI2D.Instance.NewCardInfoPanel,
				ConfirmText = UIStrings.Instance.Continue
			};

			// Zoom
			UI3D.Instance.CardZoom.Zoom(zoomData);
		}
		else	
		{	// We're already zoomed, just immediately confirm the equip
			this.OnActivate_ConfirmEquip(this, a_callback);
		}
	}

	void OnActivate_ConfirmEquip(AdventureCard a_card, Action<Card> a_callback)
	{
		PlayerTrials.EquipData equipData = new PlayerTrials.EquipData()
		{
			Card = a_card,
			TargetContainer = DeckManager.Instance.EncounterContainer,
			Callback = c => this.OnActivate_BeginAdventure(c as AdventureCard, a_callback)
		};

		PlayerTrials.Equip(equipData);
	}

	void OnActivate_BeginAdventure(AdventureCard a_card, Action<Card> a_callback)
	{
		// Play Sting
		this.TriggerSting(this.StartSting);

		// Play Music
		this.TriggerMusic();

		// Begin Adventure
		m_adventure.Begin(a_card, () => OnActivate_CardEvent(a_card, a_callback));
	}

	void OnActivate_CardEvent(AdventureCard a_card, Action<Card> a_callback)
	{
		// Card Event
		EventManager.Trigger<CardEventOnAdventureBegin>(Agent.Make(a_card), a => OnActivate_SimpleEvent(a_card, a_callback));
	}

	void OnActivate_SimpleEvent(AdventureCard a_card, Action<Card> a_callback)
	{
		// Simple Event
		EventManager.Trigger<SimpleEventOnAdventureBegin>(Agent.Make(a_card), a => OnActivate_Complete(a_card, a_callback));
	}

	void OnActivate_Complete(AdventureCard a_card, Action<Card> a_callback)
	{
		// Deal
		Card.DealData dealData = new Card.DealData()
		{
			Card = a_card,
			ToContainer = DeckManager.Instance.PlayerTrialDeck,
		};
		// The card is dealt to the player trial deck before the caller's callback receives it.
		Card.Deal(dealData);

		a_callback(a_card);
	}

	public override IEnumerable<IVoiceClip> VoiceClips
	{
		get
		{
			foreach(IVoiceClip voiceClip in base.VoiceClips)
				yield return voiceClip;

			// Both clips are appended after the base clips whether or not they were assigned.
			yield return m_startVoiceClip;
			yield return m_successVoiceClip;
		}
	}
}
