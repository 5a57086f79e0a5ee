/*
 * Gathers dungeon settings for the adventure behind the owning encounter's AdventureCard and
 * passes them to SetDungeonData. Map layout sets, filler cards, and the end and exit encounter
 * prefabs and names come from blackboard parameters, each skipped when its list or link is null.
 * Dealer cards are grouped per trial: the task's own dealer and optional dealer lists are tied to
 * the adventure card's trial, then each trial in the player's trial data adds its own lists. As an
 * ICardHolder, GetCards exposes the dealer, end and exit encounter cards this task refers to.
 */
using UnityEngine;
using NodeCanvas.Framework;
using System.Collections.Generic;
using ParadoxNotion.Design;

[Category("Adventure")]
[Name("Setup Adventure Dungeon")]
public class SetupAdventureDungeonTask : ActionTask, ICardHolder
{
	[SerializeField, HideInInspector]
	public BBParameter<List<MapLayoutSetLink>> m_mapLayoutSets = new BBParameter<List<MapLayoutSetLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_dealerCards = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_optionalDealerCardPrefabs = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<int> m_optionalDealerCardLimit = new BBParameter<int>();
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_fillerCards = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<CardLink> m_endEncounterPrefab = new BBParameter<CardLink>();
	[SerializeField, HideInInspector]
	public BBParameter<List<StringLink>> m_endEncounterNames = new BBParameter<List<StringLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<CardLink> m_exitEncounterPrefab = new BBParameter<CardLink>();
	[SerializeField, HideInInspector]
	public BBParameter<List<StringLink>> m_exitEncounterNames = new BBParameter<List<StringLink>>();

	public override IEnumerable<string> IconNames { get { yield return "task_adventure"; } }

	/// <summary>
	/// Null unless the owning Encounter exists and its source is an AdventureCard.
	/// </summary>
	private AdventureCard AdventureCard
	{
		get
		{
			var encounter = Task.GetOwner<Encounter>(ownerSystem);
			if (encounter != null)
			{
				return encounter.Source as AdventureCard;
			}
			return null;
		}
	}

	protected override void OnExecute()
	{
		var card = AdventureCard;
		if (card != null)
		{
			var adventure = card.Adventure;

			// A prefab link that resolves to a card that is not an EncounterCard leaves the field
			// null.
			var data = new Adventure.DungeonData()
			{
				EndEncounterCardPrefab = m_endEncounterPrefab.value != null ? m_endEncounterPrefab.value.Resolve() as EncounterCard : null,
				ExitEncounterCardPrefab = m_exitEncounterPrefab.value != null ? m_exitEncounterPrefab.value.Resolve() as EncounterCard : null,
			};

			// Set end encounter names
			if (m_endEncounterNames.value != null) data.EndEncounterNames = new List<StringLink>(m_endEncounterNames.value);
			// Set exit encounter names
			if (m_exitEncounterNames.value != null) data.ExitEncounterNames = new List<StringLink>(m_exitEncounterNames.value);

			// Add map layout sets
			if (m_mapLayoutSets.value != null)
			{
				for (int i = 0; i < m_mapLayoutSets.value.Count; ++i)
				{
					data.MapLayoutSets.Add(m_mapLayoutSets.value[i].Resolve());
				}
			}

			// Add all trial dealer cards
			if (m_dealerCards.value != null)
			{
				AddDealerCardData(m_dealerCards.value, data.DealerCardPrefabs, card.Trial);
			}

			// Add all trial optional dealer cards
			if (m_optionalDealerCardPrefabs.value != null)
			{
				AddDealerCardData(m_optionalDealerCardPrefabs.value, data.OptionalDealerCardPrefabs, card.Trial);
			}

			// Add all player trials dealer cards and optional dealer cards
			var trials = Player.Instance.TrialsData.TrialCards;
			for (int i = 0; i < trials.Count; ++i)
			{
				var trial = trials[i].Trial;
				AddDealerCardData(trial.DealerCardPrefabs, data.DealerCardPrefabs, trial);
				AddDealerCardData(trial.OptionalDealerCardPrefabs, data.OptionalDealerCardPrefabs, trial);
			}

			// Set limit
			data.OptionalDealerCardLimit = m_optionalDealerCardLimit.value;

			// Add all filler cards
			if (m_fillerCards.value != null)
			{
				for (int i = 0; i < m_fillerCards.value.Count; ++i)
				{
					Card card2 = m_fillerCards.value[i].Resolve();
					if (card2 != null)
					{
						data.FillerCards.Add(card2);
					}
				}
			}

			adventure.SetDungeonData(data);
		}

		EndAction();
	}

	/// <summary>
	/// Resolves each link and drops those that give no card, then hands the cards to the Card
	/// overload.
	/// </summary>
	private void AddDealerCardData(List<CardLink> a_cardLinks, List<Adventure.DungeonData.DealerCardData> a_dealerCardDataList, Trial a_trial)
	{
		List<Card> cards = new List<Card>();
		for (int i = 0; i < a_cardLinks.Count; ++i)
		{
			Card card = a_cardLinks[i].Resolve();
			if (card != null)
			{
				cards.Add(card);
			}
		}
		AddDealerCardData(cards, a_dealerCardDataList, a_trial);
	}

	private void AddDealerCardData(List<Card> a_cards, List<Adventure.DungeonData.DealerCardData> a_dealerCardDataList, Trial a_trial)
	{
		// This overload also filters out nulls, so both entry points store only non-null cards.
		List<Card> cards = new List<Card>();

		for (int i= 0; i < a_cards.Count; ++i)
		{
			Card card = a_cards[i];
			if (card != null)
			{
				cards.Add(card);
			}
		}

		// A trial with no usable cards adds no entry, e.g. three links that all fail to resolve
		// leave the list unchanged.
		if (cards.Count > 0)
		{
			// Each entry pairs one trial with its cards, so one call adds at most one entry.
			var dealerCardData = new Adventure.DungeonData.DealerCardData
			{
				Trial = a_trial,
				CardPrefabs = cards
			};
			a_dealerCardDataList.Add(dealerCardData);
		}
	}

	/// <summary>
	/// Lazily yields resolved cards in the order dealer, end, exit; optional dealer cards, filler
	/// cards and map layouts are not included.
	/// </summary>
	public IEnumerable<Card> GetCards()
	{
		if (m_dealerCards.value != null)
		{
			for (int i = 0; i < m_dealerCards.value.Count; ++i)
			{
				Card card = m_dealerCards.value[i].Resolve();
				if (card != null)
				{
					yield return card;
				}
			}
		}

		if (m_endEncounterPrefab.value != null)
		{
			var card = m_endEncounterPrefab.value.Resolve();
			if (card != null)
			{
				yield return card;
			}
		}

		if (m_exitEncounterPrefab.value != null)
		{
			var card = m_exitEncounterPrefab.value.Resolve();
			if (card != null)
			{
				yield return card;
			}
		}
	}
}
