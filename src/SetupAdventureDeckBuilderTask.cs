/*
 * Builds deck-builder settings for the adventure whose AdventureCard is the source of the owning
 * encounter and hands them to that adventure. Counts and difficulty come from blackboard
 * parameters, and the encounter and equipment pools are resolved from card links. Optional trials
 * come from m_optionalTrialCards unless the all-trials cheat is on; then trial cards are gathered
 * one at a time from the card source until none remain. With no owning encounter or no adventure
 * source card, nothing is set and the task still ends.
 */
using UnityEngine;
using NodeCanvas.Framework;
using System.Collections.Generic;
using System;
using ParadoxNotion.Design;

[Category("Adventure")]
[Name("Setup Adventure DeckBuilder")]
public class SetupAdventureDeckBuilderTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_optionalTrialCards = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<int> m_requiredEncounterCards = new BBParameter<int>();
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_encounterCardPool = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<int> m_requiredEquipmentCards = new BBParameter<int>();
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_equipmentCardPool = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<int> m_baseTrialDifficulty = new BBParameter<int>();
	[SerializeField, HideInInspector]
	public BBParameter<int> m_trialDifficultyOffset = new BBParameter<int>();

	public override IEnumerable<string> IconNames { get { yield return "task_adventure"; } }

	/// <summary>
	/// Null when there is no owning Encounter or its source is not an AdventureCard.
	/// </summary>
	private Adventure Adventure
	{
		get
		{
			var encounter = Task.GetOwner<Encounter>(ownerSystem);
			if (encounter != null)
			{
				var card = encounter.Source as AdventureCard;
				if (card != null)
				{
					return card.Adventure;
				}
			}
			return null;
		}
	}

	protected override void OnExecute()
	{
		var adventure = Adventure;
		if (adventure != null)
		{
			var data = new AdventureDeckBuilder.Data
			{
				RequiredEncounterCards = m_requiredEncounterCards.value,
				RequiredEquipmentCards = m_requiredEquipmentCards.value,
				BaseTrialDifficulty = m_baseTrialDifficulty.value,
				TrialDifficultyOffset = m_trialDifficultyOffset,
			};

			// Cheat Check - Add all trials
			if (DebugMenu_Cheats.AllTrials == true)
			{
				// Each lookup excludes trials already added, so the loop ends once the source
				// finds no new trial.
				var trial = GetCheatCard(data); // This will ensure no duplicates
				while (trial != null)
				{
					data.OptionalTrialCards.Add(trial);
					trial = GetCheatCard(data);
				}
			}
			else
			{// Else Normal
				for (int i = 0; i < m_optionalTrialCards.value.Count; ++i)
				{
					// Links that do not resolve to a TrialCard are dropped.
					var trialCard = m_optionalTrialCards.value[i].Resolve() as TrialCard;
					if (trialCard != null)
					{
						data.OptionalTrialCards.Add(trialCard);
					}
				}
			}

			for (int i = 0; i < m_encounterCardPool.value.Count; ++i)
			{
				data.EncounterCardPool.Add(m_encounterCardPool.value[i].Resolve());
			}

			for (int i = 0; i < m_equipmentCardPool.value.Count; ++i)
			{
				data.EquipmentCardPool.Add(m_equipmentCardPool.value[i].Resolve());
			}

			adventure.SetDeckBuilderData(data);
		}

		EndAction();
	}

	private TrialCard GetCheatCard(AdventureDeckBuilder.Data a_data)
	{
		// Searches the default and discard sources for a trial passing CheckCheatCard, with no
		// fallback, so a failed search returns null and stops the cheat loop.
		return GetCardSource.GetCard(a_source: GetCardSources.Instance.DefaultAndDiscard, a_cardType: CardType.Trial, a_conditions: (c) => CheckCheatCard(a_data, c), a_useFallback: false) as TrialCard;
	}

	private bool CheckCheatCard(AdventureDeckBuilder.Data a_data, Card a_card)
	{
		if (a_card.CardType != CardType.Trial)
			return false;

		// Rejecting trials already in the list is what stops the cheat loop from adding the same
		// trial twice.
		if (a_data.OptionalTrialCards.Contains(a_card as TrialCard))
			return false;

		return true;
	}
}
