using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// One deck the player builds before a challenge (encounters, equipment, companion, loadout). The
/// deck itself is the challenge's deck data (Source); the Deck pile on the table shows one card
/// per entry of it. A mode is ready when the deck is full and meets the dungeon's required rarity
/// rules.
/// </summary>
public abstract class DeckBuilderMode : MonoBehaviour
{
	[SerializeField]
	private DeckBuilderDeck m_deck;

	/// <summary>
	/// The cards of the pool that are not in the deck go to their stockpile deck when the
	/// challenge is dealt.
	/// </summary>
	[SerializeField]
	private bool m_useStockpileCards;

	/// <summary>
	/// The deck data this mode builds.
	/// </summary>
	public abstract List<CardData> Source { get; }

	public abstract int CardLimit { get; }

	public abstract IEnumerable<Dungeon.CardRarityRule> RarityRules { get; }

	/// <summary>
	/// The cards this mode's deck is chosen from.
	/// </summary>
	protected abstract List<Card> CardPoolSourceCards { get; }

	/// <summary>
	/// The deck pile. Reading it brings the pile up to date with Source: a card is made for each
	/// entry that has none (matched by instance id), and cards whose entry has gone are destroyed.
	/// </summary>
	public DeckBuilderDeck Deck
	{
		get
		{
			SyncDeck();
			return m_deck;
		}
	}

	public IPlayerDeckDataOwner PlayerDeckDataOwner
	{
		get
		{
			return Challenge.Instance;
		}
	}

	public bool UseStockpileCards
	{
		get
		{
			return m_useStockpileCards;
		}
	}

	public virtual IEnumerable<Card> StockpileCards
	{
		get
		{
			return CardPoolSourceCards;
		}
	}

	/// <summary>
	/// More cards can still go into the deck.
	/// </summary>
	public bool IsInsufficient
	{
		get
		{
			return Source.Count < CardLimit;
		}
	}

	/// <summary>
	/// The deck is full and every required rarity rule is met.
	/// </summary>
	public bool IsReady
	{
		get
		{
			if (IsInsufficient)
			{
				return false;
			}
			foreach (Dungeon.CardRarityRule rule in RarityRules)
			{
				if (rule.Requirement == Dungeon.RarityType.Required && !ValidateRarityRule(rule, TallyRarityRequirements(Source, rule)))
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Destroys the cards of the deck pile except a_cards (the ones being dealt out).
	/// </summary>
	public virtual void ClearCardsExcluding(List<Card> a_cards)
	{
		CardContainer container = m_deck.Container;
		for (int i = container.Cards.Count - 1; i >= 0; i--)
		{
			Card card = container.Cards[i];
			if (!a_cards.Contains(card))
			{
				container.ReleaseCard(card);
				Destroy(card.gameObject);
			}
		}
	}

	/// <summary>
	/// How many entries of a_source have the rule's rarity: the entry's override rarity if it has
	/// one, else its card's own.
	/// </summary>
	public static int TallyRarityRequirements(List<CardData> a_source, Dungeon.CardRarityRule a_rule)
	{
		int count = 0;
		for (int i = 0; i < a_source.Count; i++)
		{
			CardData cardData = a_source[i];
			CardRarity rarity;
			if (cardData.OverrideRarity >= 0)
			{
				rarity = (CardRarity)cardData.OverrideRarity;
			}
			else
			{
				Card card = CardManager.Instance.GetCardById(cardData.Id);
				if (card == null)
				{
					continue;
				}
				rarity = card.BaseRarity;
			}
			if (rarity == a_rule.Rarity)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// A limited rule allows at most Limit cards of its rarity, a required rule wants at least
	/// Limit.
	/// </summary>
	public static bool ValidateRarityRule(Dungeon.CardRarityRule a_rule, int a_count)
	{
		if (a_rule.Requirement == Dungeon.RarityType.Required)
		{
			return a_count >= a_rule.Limit;
		}
		return a_count <= a_rule.Limit;
	}

	/// <summary>
	/// Brings the deck pile up to date with Source and lays it out at once.
	/// </summary>
	public void RefreshDeck()
	{
		SyncDeck();
		m_deck.Container.RepositionCards(0f);
	}

	private void SyncDeck()
	{
		if (Challenge.Instance == null)
		{
			return;
		}
		List<CardData> source = Source;
		CardContainer container = m_deck.Container;
		for (int i = container.Cards.Count - 1; i >= 0; i--)
		{
			Card card = container.Cards[i];
			if (!source.Exists(c => c.InstanceId == card.CardData.InstanceId))
			{
				container.ReleaseCard(card);
				Destroy(card.gameObject);
			}
		}
		for (int i = 0; i < source.Count; i++)
		{
			CardData cardData = source[i];
			if (!container.Cards.Exists(c => c.CardData.InstanceId == cardData.InstanceId) && CardManager.Instance.GetCardById(cardData.Id) != null)
			{
				Card.Create(cardData, container, true);
			}
		}
	}
}
