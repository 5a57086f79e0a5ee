/*
 * Applies a reward's card changes to the player: entries in Add, Remove and Unpin each name a card
 * and pick the deck, loadout or customisation set from Player.Instance. ApplyReward walks the
 * three lists in that order; removals also strip the card's Id from the saved deck data of every
 * challenge in the current profile. Setting IgnoreRewards makes ApplyReward skip the reward
 * entirely and silences the validation error for card types CanAwardCard rejects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CardRewards : ICardHolder, IValidatable
{
	public List<Entry> Add = new List<Entry>();
	public List<Entry> Remove = new List<Entry>();
	public List<Entry> Unpin = new List<Entry>();

	/// <summary>
	/// The fortune tokens of a fortune's reward, each naming the card it brings; null when the
	/// reward has none.
	/// </summary>
	public List<FortuneToken> List;

	/// <summary>
	/// The Id of the fortune token that shuffles rather than bringing a card.
	/// </summary>
	public const string SHUFFLE_ID = "SHUFFLE";

	/// <summary>
	/// Counts entries across Add, Remove and Unpin; fortune tokens in List are not included.
	/// </summary>
	public int TotalRewards
	{
		get
		{
			return Add.Count + Remove.Count + Unpin.Count;
		}
	}

	[SerializeField]
	private bool m_ignoreRewards = false;
	public bool IgnoreRewards
	{
		get
		{
			return m_ignoreRewards;
		}
		set
		{
			m_ignoreRewards = value;
		}
	}

	/// <summary>
	/// Scans all three lists without stopping early; entries whose card resolves to null are not
	/// counted as non-rewardable.
	/// </summary>
	public bool ContainsNonRewardableCards()
	{
		bool containsNonRewardable = false;
		foreach (var entry in Add)
		{
			containsNonRewardable |= entry.Card != null && !CanAwardCard(entry.Card);
		}
		foreach (var entry in Remove)
		{
			containsNonRewardable |= entry.Card != null && !CanAwardCard(entry.Card);
		}
		foreach (var entry in Unpin)
		{
			containsNonRewardable |= entry.Card != null && !CanAwardCard(entry.Card);
		}

		return containsNonRewardable;
	}

	/// <summary>
	/// Uses "is", so a subclass of any listed type also passes; any other Card type, or null,
	/// returns false.
	/// </summary>
	public static bool CanAwardCard(Card a_card)
	{
		if (a_card is EncounterCard
			|| a_card is EquipmentCard
			|| a_card is CompanionCard
			|| a_card is FortuneCard
			|| a_card is ModifierCard
			|| a_card is UtilityCard
			|| a_card is CustomisationCard)
		{
			return true;
		}
		return false;
	}

	public enum TargetType
	{
		Deck,
		Loadout,
		Customisation
	}

	[Serializable]
	public class Entry
	{
		public TargetType Target;
		/// <summary>
		/// Reads and writes go through the serialized CardLink, so each get resolves the card
		/// again.
		/// </summary>
		public Card Card
		{
			get
			{
				return CardLink.Resolve();
			}
			set
			{
				CardLink.Set(value);
			}
		}

		[SerializeField]
		private CardLink CardLink = new CardLink();

		/// <summary>
		/// The fortune that brings this reward; none for a token's reward.
		/// </summary>
		public FortuneCard Fortune;
	}

	public static void ApplyRewards(IEnumerable<CardRewards> a_rewards)
	{
		foreach (var reward in a_rewards)
		{
			ApplyReward(reward);
		}
	}

	public static void ApplyReward(CardRewards a_rewards)
	{
		if (a_rewards.IgnoreRewards)
		{
			return;
		}

		// Adds run first, so a Remove entry later in the same reward can match a card this reward
		// just added.
		for (int i = 0; i < a_rewards.Add.Count; i++)
		{
			Entry entry = a_rewards.Add[i];
			var cardSet = GetTargetCardSet(entry.Target);
			cardSet.AddCard(entry.Card, false);
		}

		for (int i = 0; i < a_rewards.Remove.Count; i++)
		{
			Entry entry = a_rewards.Remove[i];
			var cardSet = GetTargetCardSet(entry.Target);
			// Matching is by CardData.Id, not instance, so one entry removes only the first card
			// with that Id; with three copies in the set, two remain.
			var cardData = entry.Card.CardData;

			var card = cardSet.Cards.FirstOrDefault(c => c.CardData.Id == cardData.Id);
			if (card != null)
			{
				cardSet.RemoveCard(card);
			}

			// Runs whether or not the set held the card. A Loadout target clears the Id from each
			// challenge's loadout list; Deck and Customisation targets clear it from the
			// equipment, companion and encounter lists instead.
			Fentera.Data.ProfileData profile = ProfileManager.Instance.Profile;
			for (int j = 0; j < profile.ChallengeData.Count; j++)
			{
				Fentera.Data.ChallengeData challengeData = profile.ChallengeData[j];

				if (entry.Target == TargetType.Loadout)
				{
					RemoveFromChallengeSet(challengeData.PlayerDeckData.LoadoutCardData, cardData.Id);
				}
				else
				{
					RemoveFromChallengeSet(challengeData.PlayerDeckData.EquipmentCardData, cardData.Id);
					RemoveFromChallengeSet(challengeData.PlayerDeckData.CompanionCardData, cardData.Id);
					RemoveFromChallengeSet(challengeData.PlayerDeckData.EncounterCardData, cardData.Id);
				}
			}
		}

		for (int i = 0; i < a_rewards.Unpin.Count; i++)
		{
			Entry entry = a_rewards.Unpin[i];
			var cardSet = GetTargetCardSet(entry.Target);

			// Only the first card with this Id that is still pinned is unpinned; if none is
			// pinned, nothing changes.
			var card = cardSet.Cards.FirstOrDefault(c => c.CardData.Id == entry.Card.CardData.Id && c.CardData.Pinned);
			if (card != null)
			{
				card.CardData.Pinned = false;
			}
		}
	}

	/// <summary>
	/// Removes at most one element, the first with a matching Id; an absent Id leaves the list
	/// unchanged.
	/// </summary>
	private static void RemoveFromChallengeSet(List<Fentera.Data.CardData> cardSet, string Id)
	{
		Fentera.Data.CardData card = cardSet.FirstOrDefault(c => c.Id == Id);
		if (card != null)
		{
			cardSet.Remove(card);
		}
	}

	/// <summary>
	/// Any value outside the three enum members throws ArgumentOutOfRangeException.
	/// </summary>
	public static PlayerCardSet GetTargetCardSet(TargetType a_targetType)
	{
		switch (a_targetType)
		{
			case TargetType.Deck:
				return Player.Instance.DeckCardSet;
			case TargetType.Loadout:
				return Player.Instance.LoadoutCardSet;
			case TargetType.Customisation:
				return Player.Instance.CustomisationCardSet;
		}

		throw new ArgumentOutOfRangeException("a_targetType", a_targetType, null);
	}

	/// <summary>
	/// Lazy: each enumeration resolves every entry's link again, yielding Add, then Remove, then
	/// Unpin cards.
	/// </summary>
	public IEnumerable<Card> GetCards()
	{
		for (int i = 0; i < Add.Count; ++i)
		{
			yield return Add[i].Card;
		}
		for (int i = 0; i < Remove.Count; ++i)
		{
			yield return Remove[i].Card;
		}
		for (int i = 0; i < Unpin.Count; ++i)
		{
			yield return Unpin[i].Card;
		}
	}

	public IEnumerable<IValidatable> Validatables
	{
		get
		{
			return Enumerable.Empty<IValidatable>();
		}
	}

	/// <summary>
	/// The two checks are independent, so one reward can report both failures; an empty reward
	/// fails even when IgnoreRewards is set.
	/// </summary>
	public void Validate(UnityEngine.Object a_context, Action<UnityEngine.Object, string> a_failCallback)
	{
		if (TotalRewards == 0)
		{
			var text = "Token CardRewards has no rewards";
			a_failCallback(a_context, text);
		}
		if (ContainsNonRewardableCards() && !m_ignoreRewards)
		{
			var text = "Contains non rewardable cards and is not marked as ignore rewards";
			a_failCallback(a_context, text);
		}
	}
}
