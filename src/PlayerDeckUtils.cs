/*
 * Keeps a player's per-kind CardData lists consistent with card sets and deck rules. AddCardData
 * and RemoveCardData change a list and then notify the owner, and every removal here goes through
 * RemoveCardData. RecommendDeck fills the companion, encounter, equipment and loadout lists with
 * RecommendedDeckGenerator and records whether each produced cards. After the companion pick,
 * entries in the other lists whose requirements fail are gathered as InvalidationData and removed.
 * CheckRequirements returns the first failing requirement, or null when all pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

[Serializable]
public class PlayerDeckUtils
{
	/// <summary>
	/// Appends without a duplicate check, then notifies the owner with the list it joined.
	/// </summary>
	public static void AddCardData(CardData a_cardData, IPlayerDeckDataOwner a_owner, List<CardData> a_list)
	{
		a_list.Add(a_cardData);

		a_owner.OnCardDataAddedToDeck(a_cardData, a_list);
	}

	public static void RemoveCardData(CardData a_cardData, IPlayerDeckDataOwner a_owner, List<CardData> a_list)
	{
		// Matches by InstanceId and removes the list's own entry, which is also the one passed to
		// the owner; First throws if no entry has that InstanceId.
		CardData cardData = a_list.First(c => c.InstanceId == a_cardData.InstanceId);
		a_list.Remove(cardData);

		a_owner.OnCardDataRemovedFromDeck(cardData, a_list);
	}

	/// <summary>
	/// Each entry whose instance is still in the card set is replaced by a fresh copy of the live
	/// card's data, but keeps the old entry's OverrideRarity and ResetOverrideOnDiscard. For
	/// example, an entry overridden to a higher rarity keeps that override after refresh. Entries
	/// with no matching card are left as they are.
	/// </summary>
	public static void RefreshDeckData(List<CardData> a_deckData, PlayerCardSet a_cardSet)
	{
		for (int i = 0; i < a_deckData.Count; i++)
		{
			string instanceId = a_deckData[i].InstanceId;
			var card = a_cardSet.Cards.FirstOrDefault(c => c.CardData.InstanceId == instanceId);
			if (card != null)
			{
				var prev = a_deckData[i];
				var next = new CardData(card.CardData);
				next.OverrideRarity = prev.OverrideRarity;
				next.ResetOverrideOnDiscard = prev.ResetOverrideOnDiscard;
				a_deckData[i] = next;
			}
		}
	}

	public static void RecommendDeck
	(
		ProfileData                 a_profileData,
		PlayerDeckData              a_data,
		Challenge                   a_challenge,
		Dungeon                     a_dungeon,
		List<Card>                  a_deckSourceCards,
		List<Card>                  a_loadoutSourceCards
	)
	{
		// Runs first, so its invalidation pass reads the encounter, equipment and loadout lists
		// before the generators below run.
		RecommendCompanion(a_profileData, a_data, a_challenge, a_dungeon, a_deckSourceCards);

		var encounterGeneratorData = new DeckGenerator<EncounterCard>.Data
		{
			Title = "Encounter",
			ProfileData = a_profileData,
			Owner = a_challenge,
			SourceCards = a_deckSourceCards,
			DeckData = a_data.EncounterCardData,
			DeckLimit = a_dungeon.EncounterCardCount,
			DeckRecommendationConfig = a_challenge.RecommendedDeckConfig,
			RarityRules = a_dungeon.GetRarityRules(Dungeon.DeckType.Encounter).ToList()
		};
		var encounterGenerator = new RecommendedDeckGenerator<EncounterCard>(encounterGeneratorData);
		List<Card> generatedEncounter = encounterGenerator.Generate();
		// The Auto flag is true only when the generator returned at least one card.
		a_data.AutoEncounter = generatedEncounter.Count > 0;

		var equipmentGeneratorData = new DeckGenerator<EquipmentCard>.Data
		{
			Title = "Equipment",
			ProfileData = a_profileData,
			Owner = a_challenge,
			SourceCards = a_deckSourceCards,
			DeckData = a_data.EquipmentCardData,
			DeckLimit = a_dungeon.EquipmentCardCount,
			DeckRecommendationConfig = a_challenge.RecommendedDeckConfig,
			RarityRules = a_dungeon.GetRarityRules(Dungeon.DeckType.Equipment).ToList()
		};
		var equipmentGenerator = new RecommendedDeckGenerator<EquipmentCard>(equipmentGeneratorData);
		List<Card> generatedEquipment = equipmentGenerator.Generate();
		a_data.AutoEquipment = generatedEquipment.Count > 0;

		// Loadout draws from its own source cards and the challenge's loadout config, with no
		// card-type restriction.
		var loadoutGeneratorData = new DeckGenerator<Card>.Data
		{
			Title = "Loadout",
			ProfileData = a_profileData,
			Owner = a_challenge,
			SourceCards = a_loadoutSourceCards,
			DeckData = a_data.LoadoutCardData,
			DeckLimit = a_dungeon.LoadoutCardCount,
			DeckRecommendationConfig = a_challenge.RecommendedLoadoutConfig,
			RarityRules = a_dungeon.GetRarityRules(Dungeon.DeckType.Loadout).ToList()
		};
		var loadoutGenerator = new RecommendedDeckGenerator<Card>(loadoutGeneratorData);
		List<Card> generatedLoadout = loadoutGenerator.Generate();
		a_data.AutoLoadout = generatedLoadout.Count > 0;
	}

	private static void RecommendCompanion
	(
		ProfileData                 a_profileData,
		PlayerDeckData              a_data,
		Challenge                   a_challenge,
		Dungeon                     a_dungeon,
		List<Card>                  a_sourceCards
	)
	{
		int deckLimit = 0;

		// None gives a limit of 0, Optional and Required give 1, and any other value leaves 0.
		switch (a_dungeon.CompanionRequirement)
		{
			case Dungeon.CompanionRequirementType.None:
				deckLimit = 0;
				break;
			case Dungeon.CompanionRequirementType.Optional:
			case Dungeon.CompanionRequirementType.Required:
				deckLimit = 1;
				break;
		}

		// The companion pick has no rarity rules applied.
		var companionGeneratorData = new DeckGenerator<CompanionCard>.Data
		{
			Title = "Companion",
			ProfileData = a_profileData,
			Owner = a_challenge,
			SourceCards = a_sourceCards,
			DeckData = a_data.CompanionCardData,
			DeckLimit = deckLimit,
			DeckRecommendationConfig = a_challenge.RecommendedDeckConfig,
			RarityRules = Enumerable.Empty<Dungeon.CardRarityRule>().ToList()
		};
		var companionGenerator = new RecommendedDeckGenerator<CompanionCard>(companionGeneratorData);
		List<Card> generatedCompanion = companionGenerator.Generate();
		a_data.AutoCompanion = generatedCompanion.Count > 0;

		// Each InvalidationSource holds the PlayerDeckData list itself, so removals applied later
		// change a_data directly.
		var invalidationSources = new List<InvalidationSource>();

		InvalidationSource modifierSource = GetInvalidationSource(a_data.EncounterCardData);
		if (modifierSource != null)
		{
			invalidationSources.Add(modifierSource);
		}

		InvalidationSource equipmentSource = GetInvalidationSource(a_data.EquipmentCardData);
		if (equipmentSource != null)
		{
			invalidationSources.Add(equipmentSource);
		}

		InvalidationSource loadoutSource = GetInvalidationSource(a_data.LoadoutCardData);
		if (loadoutSource != null)
		{
			invalidationSources.Add(loadoutSource);
		}

		// With null rarity rules, only each card's companion requirement is checked, against the
		// challenge as owner.
		List<InvalidationData> invalidationData = GetInvalidationData
		(
			a_challenge,
			a_data.CompanionCardData,
			invalidationSources,
			null
		);

		ApplyInvalidationData(invalidationData);
	}

	/// <summary>
	/// Rarity rules are tried in order and the first failing DeckRarityLimit is returned before the
	/// companion requirement is checked; null rules skip that stage.
	/// </summary>
	public static IDeckRequirement CheckRequirements(Card a_card, IPlayerDeckDataOwner a_owner, List<CardData> a_source, IEnumerable<Dungeon.CardRarityRule> a_rarityRules)
	{
		if (a_rarityRules != null)
		{
			foreach (Dungeon.CardRarityRule rule in a_rarityRules)
			{
				var rarityLimit = new DeckRarityLimit(rule);
				if (!rarityLimit.Check(a_owner, a_source, Dungeon.RarityType.Limited, a_card))
				{
					return rarityLimit;
				}
			}
		}

		CompanionCardRequirement companionCardRequirement = a_card.CompanionCardRequirement;
		if (companionCardRequirement != null)
		{
			if (!companionCardRequirement.Check(a_card))
			{
				return companionCardRequirement;
			}
		}

		return null;
	}

	/// <summary>
	/// Resolves each entry's Id through AssetManager and skips unknown Ids or a missing manager.
	/// Returns null when nothing resolves, so the caller adds no source.
	/// </summary>
	private static InvalidationSource GetInvalidationSource(List<CardData> a_source)
	{
		var cardPool = new List<Card>();
		for (int i = 0; i < a_source.Count; ++i)
		{
			CardData cardData = a_source[i];
			Card card = null;
			if (AssetManager.Instance != null)
			{
				card = AssetManager.Instance.Cards.GetById(cardData.Id);
			}
			if (card != null)
			{
				cardPool.Add(card);
			}
		}

		if (cardPool.Count > 0)
		{
			return new InvalidationSource(a_source, cardPool);
		}

		return null;
	}

	/// <summary>
	/// Compares InstanceId, so two copies of the same card count as different.
	/// </summary>
	public static bool ContainsCard(List<CardData> a_cardData, Card a_card)
	{
		int count = a_cardData.Count;
		for (int i = 0; i < count; ++i)
		{
			CardData card = a_cardData[i];
			if (a_card.CardData.InstanceId == card.InstanceId)
			{
				return true;
			}
		}

		return false;
	}

	public class InvalidationSource
	{
		public List<CardData> CardData;
		public List<Card> CardPool;

		public InvalidationSource(List<CardData> a_cardData, List<Card> a_cardPool)
		{
			CardData = a_cardData;
			CardPool = a_cardPool;
		}
	}

	public class InvalidationData
	{
		public IPlayerDeckDataOwner Owner;
		public InvalidationSource Source;
		public List<CardData> CardData;

		public InvalidationData(IPlayerDeckDataOwner a_owner, InvalidationSource a_source, List<CardData> a_cardData)
		{
			Owner = a_owner;
			Source = a_source;
			CardData = a_cardData;
		}
	}

	/// <summary>
	/// The invalid entries are collected into a list before anything is removed, so the lazy scan
	/// never runs over a list being changed. Sources with no failing entry produce no
	/// InvalidationData.
	/// </summary>
	public static List<InvalidationData> GetInvalidationData(IPlayerDeckDataOwner a_owner, List<CardData> a_source, List<InvalidationSource> a_invalidationSources, IEnumerable<Dungeon.CardRarityRule> a_rarityRules)
	{
		var result = new List<InvalidationData>();

		for (int i = 0; i < a_invalidationSources.Count; ++i)
		{
			InvalidationSource invalidationSource = a_invalidationSources[i];

			var invalidCardData = new List<CardData>();

			foreach (CardData cardData in GetInvalidCardData(a_owner, invalidationSource, a_rarityRules))
			{
				invalidCardData.Add(cardData);
			}

			if (invalidCardData.Count > 0)
			{
				result.Add(new InvalidationData(a_owner, invalidationSource, invalidCardData));
			}
		}

		return result;
	}

	/// <summary>
	/// Lazy. Entries whose Id does not resolve are never reported, and rarity limits are counted
	/// against the same source list.
	/// </summary>
	private static IEnumerable<CardData> GetInvalidCardData(IPlayerDeckDataOwner a_owner, InvalidationSource a_source, IEnumerable<Dungeon.CardRarityRule> a_rarityRules)
	{
		for (int i = 0; i < a_source.CardData.Count; ++i)
		{
			CardData card = a_source.CardData[i];
			Card cardPoolCard = null;

			if (AssetManager.Instance != null)
			{
				cardPoolCard = AssetManager.Instance.Cards.GetById(card.Id);
			}

			if (cardPoolCard != null)
			{
				IDeckRequirement failedRequirement = CheckRequirements(cardPoolCard, a_owner, a_source.CardData, a_rarityRules);
				if (failedRequirement != null)
				{
					yield return card;
				}
			}
		}
	}

	/// <summary>
	/// Each removal notifies the owner; an entry must still be in its source list, or
	/// RemoveCardData throws.
	/// </summary>
	public static void ApplyInvalidationData(List<InvalidationData> a_invalidationData)
	{
		for (int i = 0; i < a_invalidationData.Count; ++i)
		{
			InvalidationData data = a_invalidationData[i];
			for (int j = 0; j < data.CardData.Count; ++j)
			{
				CardData cardData = data.CardData[j];
				RemoveCardData(cardData, data.Owner, data.Source.CardData);
			}
		}
	}
}
