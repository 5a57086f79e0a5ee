using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Companion deck mode: the one companion the player takes along, chosen from the player's deck
/// card set.
/// </summary>
public class CompanionDeckBuilderMode : BrowserDeckBuilderMode<CompanionCard>
{
	public override PlayerCardSet CardSet
	{
		get
		{
			return Player.Instance.DeckCardSet;
		}
	}

	public override List<Fentera.Data.CardData> Source
	{
		get
		{
			return PlayerDeckDataOwner.PlayerDeckData.CompanionCardData;
		}
	}

	/// <summary>
	/// The dungeon's companion count, as far as the player has companions to take.
	/// </summary>
	public override int CardLimit
	{
		get
		{
			return Mathf.Min(Challenge.Instance.Dungeon.CompanionCardCount, CardPoolSourceCards.Count);
		}
	}

	/// <summary>
	/// The companion deck has no rarity rules.
	/// </summary>
	public override IEnumerable<Dungeon.CardRarityRule> RarityRules
	{
		get
		{
			yield break;
		}
	}

	/// <summary>
	/// Any manual edit turns off automatic companion selection for this challenge.
	/// </summary>
	protected override void OnUserModifiedCardSet()
	{
		Challenge.Instance.PlayerDeckData.AutoCompanion = false;
	}
}
