/*
 * Deck builder mode for equipment cards. It takes its source list from the player deck data owner,
 * and its card limit and rarity rules from the current challenge's dungeon. Its filters are all,
 * tokens, new and then the base filters. It sorts by base order, then equipment type, then title.
 * Any manual edit turns off automatic equipment filling.
 */
using System.Collections.Generic;

public class EquipmentDeckBuilderMode : BrowserDeckBuilderMode<EquipmentCard>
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
            return PlayerDeckDataOwner.PlayerDeckData.EquipmentCardData;
        }
    }

    public override int CardLimit
    {
        get 
        { 
            return Challenge.Instance.Dungeon.EquipmentCardCount;
        }
    }

    public override IEnumerable<Dungeon.CardRarityRule> RarityRules
    {
        get 
        { 
            return Challenge.Instance.Dungeon.GetRarityRules(Dungeon.DeckType.Equipment);
        }
    }

    public override IEnumerable<DeckBuilderFilter> GetFilters(List<Card> a_cards)
    {
      DeckBuilderFilter allFilter = new DeckBuilderFilter()
      {
        Name = GlobalStrings.Get(GlobalStringLibrary.DECKBUILDER_ALL),
        FilterFunc = (b_card) => true,
      };

      yield return allFilter;

      // Unlike the encounter mode, this tokens filter only checks for a token appearance, not a
      // shard.
      DeckBuilderTokenFilter tokensFilter = new DeckBuilderTokenFilter()
      {
        FilterFunc = (b_card) => b_card.GetTokenAppearance() != null,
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

    protected override void OnUserModifiedCardSet()
    {
        // Any manual change turns AutoEquipment off on the challenge's deck data.
        Challenge.Instance.PlayerDeckData.AutoEquipment = false;
    }

    // Sorting comparison for equipment cards
    protected override int OnCompareCards(Card a_cardA, Card a_cardB)
    {
        int baseSubjectComparison = base.OnCompareCards(a_cardA, a_cardB);

        if(baseSubjectComparison != 0)
        {
          return baseSubjectComparison;
        }

        // The `as` casts give null for cards that are not EquipmentCard.
        int equipmentTypeComparison = EquipmentCard.CompareEquipmentType(a_cardA as EquipmentCard, a_cardB as EquipmentCard);

        if (equipmentTypeComparison != 0)
        {
          return equipmentTypeComparison;
        }

        // Cards with the same type are ordered by cached title. Only ties on all three keys
        // compare as equal.
        int alphabetComparison = a_cardA.CachedTitle.CompareTo(a_cardB.CachedTitle);

        if ( alphabetComparison != 0)
        {
            return alphabetComparison;
        }

        return 0;
    }
}
