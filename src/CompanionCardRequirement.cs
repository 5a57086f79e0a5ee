/*
 * Passes when the player's starting deck, as held by the current challenge, includes any of the
 * listed companion cards, matched by card data id. The card being checked is not consulted. It
 * also gives the deck builder failure text that names the first listed companion.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompanionCardRequirement : CardRequirement, IDeckRequirement
{
    public List<CardLink> CompanionCardPrefabs 
    {
        get { return m_companionCardPrefabs; }
    }

    [SerializeField] CompanionType m_companionType = default;
    [AssetLinkType( typeof( CompanionCard ) )]
    [SerializeField] List<CardLink> m_companionCardPrefabs = new List<CardLink>();

    public override bool Check(Card a_card)
    {
        Challenge challenge = Challenge.Instance;

        // With no active challenge there is no deck to check, so the requirement fails.
        if( challenge == null )
            return false;

        List<Card> challengeCompanions = new List<Card>();
        for( int i = 0; i < CompanionCardPrefabs.Count; i++ )
        {
            challengeCompanions.Add( CompanionCardPrefabs[i].Resolve() );
        }

        //Check if the player has an approved companion in our initial deck.
        List<Fentera.Data.CardData> companionDatas = Challenge.Instance.PlayerDeckData.CompanionCardData;

        // Returns true at the first deck companion whose id equals a listed card's id; an empty
        // deck or an empty list fails.
        for( int i = 0; i < companionDatas.Count; i++ )
        {
            Fentera.Data.CardData cardData = companionDatas[i];
            //Do we have a specific card that this card belongs to?
            for( int j = 0; j < challengeCompanions.Count; j++ )
            {
                //We contain a companion card that is specified by the card.
                if( cardData.Id == challengeCompanions[j].CardData.Id )
                    return true;
            }
        }
        return false;
    }

    #region IDeckRequirement implementation
    public IStringLibraryReader FailureText { get { return DeckBuilder.Instance.CompanionRequirementText; } }

    public object[] FailureTextParams
    {
        get
        {
            // This always reads the first listed link, so the list needs at least one entry that
            // resolves to a companion card.
            CompanionCard cardPrefab = m_companionCardPrefabs[0].Resolve() as CompanionCard;
            return new object[] {
                        new StringReaderParam( cardPrefab.PrimaryAIRef.Name,
                                                cardPrefab.PrimaryAIRef.StringLibrary )
                             };
        }
    }
    #endregion
}
