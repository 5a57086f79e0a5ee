/*
 * Picks map sizes for the adventure that owns this task by matching available layout slot counts
 * against how many encounter cards the adventure will hold. Slot counts are gathered as distinct
 * values from every entry of the linked layout sets. The encounter total adds up the current
 * encounter deck, resolved m_dmCards, trial dealer cards, optional cards capped by
 * m_optionalDmCardLimit, and filler cards. Both go to DungeonSizeFit.GetCombos, one returned combo
 * is chosen at random, and its sizes are written to m_target. When the owner's source is not an
 * AdventureCard, m_target is left untouched but the action still ends.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Adventure")]
[Name("Get Adventure Map Sizes")]
public class GetAdventureMapSizesTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<List<MapLayoutSetLink>> m_source = new BBParameter<List<MapLayoutSetLink>>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<CardLink>> m_dmCards = new BBParameter<List<CardLink>>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<CardLink>> m_optionalDmCards = new BBParameter<List<CardLink>>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_optionalDmCardLimit = new BBParameter<int>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<CardLink>> m_fillerCards = new BBParameter<List<CardLink>>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<int>> m_target = new BBParameter<List<int>>();

	private AdventureCard AdventureCard
	{
		get
		{
			// Null both when no Encounter owns this task and when its Source is some other card
			// type, because of the 'as' cast.
			Encounter owner = Task.GetOwner<Encounter>(ownerSystem);
			if (owner != null)
			{
				return owner.Source as AdventureCard;
			}
			return null;
		}
	}

	protected override void OnExecute()
	{
		base.OnExecute();
		AdventureCard adventureCard = AdventureCard;
		if (adventureCard != null)
		{
			List<int> slotCounts = new List<int>();
			for (int i = 0; i < m_source.value.Count; i++)
			{
				MapLayoutSet mapLayoutSet = m_source.value[i].Resolve();
				for (int j = 0; j < mapLayoutSet.Entries.Count; j++)
				{
					MapLayoutSet.Entry entry = mapLayoutSet.Entries[j];
					int basicEncounterSlotCount = entry.Definition.Data.BasicEncounterSlotCount;
					// Keeps each slot count once, so entries with 4, 6 and 4 slots yield [4, 6].
					if (!slotCounts.Contains(basicEncounterSlotCount))
					{
						slotCounts.Add(basicEncounterSlotCount);
					}
				}
			}
			// Starts from the cards already in the encounter deck; each later loop counts only
			// links that resolve to an EncounterCard.
			int encounterCount = DeckManager.Instance.EncounterDeck.Cards.Count;
			for (int k = 0; k < m_dmCards.value.Count; k++)
			{
				EncounterCard encounterCard = m_dmCards.value[k].Resolve() as EncounterCard;
				if (encounterCard != null)
				{
					encounterCount++;
				}
			}
			// Optional cards from m_optionalDmCards and from every trial share this one counter,
			// so the limit below caps them together.
			int optionalCount = 0;
			// A null optional list adds nothing.
			if (m_optionalDmCards.value != null)
			{
				for (int l = 0; l < m_optionalDmCards.value.Count; l++)
				{
					EncounterCard encounterCard2 = m_optionalDmCards.value[l].Resolve() as EncounterCard;
					if (encounterCard2 != null)
					{
						optionalCount++;
					}
				}
			}
			Trials.Data trialsData = Player.Instance.TrialsData;
			for (int m = 0; m < trialsData.TrialCards.Count; m++)
			{
				Trial trial = trialsData.TrialCards[m].Trial;
				for (int n = 0; n < trial.DealerCardPrefabs.Count; n++)
				{
					EncounterCard encounterCard3 = trial.DealerCardPrefabs[n] as EncounterCard;
					if (encounterCard3 != null)
					{
						encounterCount++;
					}
				}
				for (int n = 0; n < trial.OptionalDealerCardPrefabs.Count; n++)
				{
					EncounterCard encounterCard4 = trial.OptionalDealerCardPrefabs[n] as EncounterCard;
					if (encounterCard4 != null)
					{
						optionalCount++;
					}
				}
			}
			// Example: 5 optional cards against a limit of 3 add 3 encounters.
			encounterCount += Mathf.Min(optionalCount, m_optionalDmCardLimit.value);
			for (int i = 0; i < m_fillerCards.value.Count; i++)
			{
				EncounterCard encounterCard5 = m_fillerCards.value[i].Resolve() as EncounterCard;
				if (encounterCard5 != null)
				{
					encounterCount++;
				}
			}
			List<DungeonSizeFit.Combo> combos = DungeonSizeFit.GetCombos(slotCounts, encounterCount, 0);
			// The integer Random.Range excludes its upper bound, so the index stays within combos.
			int comboIndex = UnityEngine.Random.Range(0, combos.Count);
			// Copies the sizes into a new list rather than sharing the combo's own list.
			m_target.value = new List<int>(combos[comboIndex].MapSizes);
			if (m_target.value.Count > 0)
			{
				string sizes = string.Empty;
				for (int i = 0; i < m_target.value.Count; i++)
				{
					if (i > 0)
					{
						sizes += ", ";
					}
					sizes += m_target.value[i];
				}
				Debug.Log($"Found {m_target.value.Count} map layouts for Adventure {AdventureCard.CardData.Id}  with {encounterCount} encounters ({sizes})");
			}
		}
		EndAction();
	}
}
