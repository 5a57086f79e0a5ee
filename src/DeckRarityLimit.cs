/*
 * A deck requirement that limits how many cards of one rarity a deck may hold. Check fails only
 * when the card matches the rule's rarity and requirement type, is not a hard-mode Brimstone card,
 * and adding it would break the rule. FailureText chooses limit text for Platinum or Brimstone.
 */
using System.Collections.Generic;
using UnityEngine;
using Fentera.Data;

public class DeckRarityLimit : IDeckRequirement
{
    private Dungeon.CardRarityRule m_rarityRule;

    public DeckRarityLimit(Dungeon.CardRarityRule a_rarityRule)
    {
        m_rarityRule = a_rarityRule;
    }

    public bool Check(IPlayerDeckDataOwner a_owner, List<CardData> a_source, Dungeon.RarityType a_requirementType, Card a_card)
    {   
        if (m_rarityRule.Rarity == a_card.Rarity && m_rarityRule.Requirement == a_requirementType)
        {   
            if (!(m_rarityRule.Rarity==CardRarity.Brimstone && a_owner.IsHardModeCard(a_card.CardData)))
            {
                // The +1 counts the card being added. For example, three matching cards already in
                // the source means 4 is checked against the rule.
                int cardCountAbove = DeckBuilderMode.TallyRarityRequirements(a_source, m_rarityRule) + 1;

                if (DeckBuilderMode.ValidateRarityRule(m_rarityRule, cardCountAbove) == false)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public IStringLibraryReader FailureText
    {
        get 
        { 
            switch (this.m_rarityRule.Rarity) 
            {
                case CardRarity.Platinum:
                    return DeckBuilder.Instance.PlatinumLimitReachedText;
                case CardRarity.Brimstone:
                    return DeckBuilder.Instance.BrimstoneLimitReachedText;
                default:
                    // Other rarities have no failure text.
                    return null;
            }                
        }
    }

    public object[] FailureTextParams
    {
        get
        {
            // The failure text takes no format parameters.
            return null;
        }
    }
}
