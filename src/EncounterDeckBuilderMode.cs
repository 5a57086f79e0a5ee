/*
 * Deck builder mode for encounter cards. It takes its source list from the player deck data owner,
 * and its card limit and rarity rules from the current challenge's dungeon. It supplies filters,
 * and a sort that falls back through base order, token, shard, seen and platinum checks. Any
 * manual edit turns off automatic encounter filling.
 */
using System.Collections.Generic;

public class EncounterDeckBuilderMode : BrowserDeckBuilderMode<EncounterCard>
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
            return PlayerDeckDataOwner.PlayerDeckData.EncounterCardData;
        }
    }

    public override int CardLimit
    {
        get 
        { 
            return Challenge.Instance.Dungeon.EncounterCardCount;
        }
    }

    public override IEnumerable<Dungeon.CardRarityRule> RarityRules
    {
        get 
        { 
            return Challenge.Instance.Dungeon.GetRarityRules(Dungeon.DeckType.Encounter);
        }
    }

    public override IEnumerable<DeckBuilderFilter> GetFilters(List<Card> a_cards)
    {
      // Filters are listed in this order: all, tokens (cards with a token or shard appearance),
      // new (unseen cards), then the base filters.
      DeckBuilderFilter allFilter = new DeckBuilderFilter()
      {
        Name = GlobalStrings.Get(GlobalStringLibrary.DECKBUILDER_ALL),
        FilterFunc = (b_card) => true,
      };

      yield return allFilter;

      DeckBuilderTokenFilter tokensFilter = new DeckBuilderTokenFilter()
      {
        FilterFunc = (b_card) => b_card.GetTokenAppearance() != null || b_card.GetShardAppearance() != null,
      };

      yield return tokensFilter;

      DeckBuilderNewFilter newFilter = new DeckBuilderNewFilter()
      {
        FilterFunc = (b_card) => !Card.IsSeen(b_card, ProfileManager.Instance.Profile),
      };

      yield return newFilter;

      foreach (DeckBuilderFilter cardClassFilter in base.GetFilters(a_cards))
      {
        yield return cardClassFilter;
      }
    }

    /// <summary>
    /// Any manual change turns AutoEncounter off on the challenge's deck data.
    /// </summary>
    protected override void OnUserModifiedCardSet()
    {
        Challenge.Instance.PlayerDeckData.AutoEncounter = false;
    }

    protected override int OnCompareCards(Card a_cardA, Card a_cardB)
    {
        int baseSubjectComparison = base.OnCompareCards(a_cardA, a_cardB);

        if (baseSubjectComparison != 0)
        {
          return baseSubjectComparison;
        }

        // Each flag is true when the card has no token appearance. Because false sorts before
        // true, cards with a token appearance come first.
        bool hasTokenA = a_cardA.GetTokenAppearance() == null;
        bool hasTokenB = a_cardB.GetTokenAppearance() == null;

        int tokenAppearanceComparison = hasTokenA.CompareTo(hasTokenB);

        if (tokenAppearanceComparison != 0)
        {
          return tokenAppearanceComparison;
        }

        // Shards follow the same pattern: cards with a shard appearance sort ahead of those
        // without.
        bool hasShardA = a_cardA.GetShardAppearance() == null;
        bool hasShardB = a_cardB.GetShardAppearance() == null;

        int shardAppearanceComparison = hasShardA.CompareTo(hasShardB);

        if (shardAppearanceComparison != 0)
        {
          return shardAppearanceComparison;
        }

        bool seenA = Card.IsSeen(a_cardA, ProfileManager.Instance.Profile);
        bool seenB = Card.IsSeen(a_cardB, ProfileManager.Instance.Profile);

        // Unseen cards (false) sort ahead of seen ones.
        int seenComparison = seenA.CompareTo(seenB);

        if (seenComparison != 0)
        {
          return seenComparison;
        }

        // The flag is true for non-Platinum cards, so Platinum cards sort first among cards that
        // are otherwise equal.
        bool isPlatinumA = !(a_cardA.Rarity == CardRarity.Platinum);
        bool isPlatinumB = !(a_cardB.Rarity == CardRarity.Platinum);

        int platinumComparison = isPlatinumA.CompareTo(isPlatinumB);

        if (platinumComparison != 0)
        {
          return platinumComparison;
        }

        // Cards that match on every key compare as equal.
        return 0;
    }
}
