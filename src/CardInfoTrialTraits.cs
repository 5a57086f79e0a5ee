/*
 * Lays out a trial card's traits across three fixed pivots: the card's first trait, the trait of
 * its success outcome and the trait of its failure outcome, each a new copy of one prefab. The
 * outcome widgets get success and failure titles. Each SetCard destroys the widgets made last
 * time, then switches between the adventure and trial headings by whether the card is an
 * AdventureCard. The card is read as a TrialCard with no null check, so SetCard expects one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardInfoTrialTraits : CardInfoComponent
{
    [SerializeField]
    private CardInfoTrait m_cardInfoTraitPrefab;

    [SerializeField]
    private GameObject m_trialTitle;
    
    [SerializeField]
    private GameObject m_adventureTitle;

    [SerializeField]
    private Transform m_trialTraitPivot;

    [SerializeField]
    private StringLink m_successTitle;

    [SerializeField]
    private Transform m_successTraitPivot;

    [SerializeField]
    private StringLink m_failureTitle;

    [SerializeField]
    private Transform m_failureTraitPivot;

    /// <summary>
    /// Widgets from all three pivots, kept in one list so a single loop clears them.
    /// </summary>
    private List<CardInfoTrait> m_cardInfoTraits = new List<CardInfoTrait>();

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        for (int i = 0; i < m_cardInfoTraits.Count; ++i)
        {
            // DestroyImmediate removes old widgets before new ones are parented to the same
            // pivots.
            DestroyImmediate(m_cardInfoTraits[i].gameObject);
        }
        m_cardInfoTraits.Clear();

        bool isAdventure = a_card is AdventureCard;

        m_adventureTitle.SetActive(isAdventure);
        m_trialTitle.SetActive(!isAdventure);

        TrialCard trialCard = a_card as TrialCard;

        // Only the first trait is shown; FirstOrDefault gives null for a card with none, which
        // leaves the trial pivot empty.
        Card.CardTrait trait = trialCard.CardTraits.FirstOrDefault();
        if (trait != null)
        {
            CreateTrait(m_trialTraitPivot, trialCard, trait);
        }

        // Either the outcome or its trait may be null; each case skips that slot and leaves its
        // pivot empty.
        if (trialCard.Trial.SuccessOutcome != null)
        {
            Card.CardTrait successTrait = trialCard.Trial.SuccessOutcome.CardTrait;

            if (successTrait != null)
            {
                CardInfoTrait successCardTrait = CreateTrait(m_successTraitPivot, trialCard, successTrait);
                successCardTrait.SetTitle(m_successTitle);
            }
        }

        if (trialCard.Trial.FailureOutcome != null)
        {
            Card.CardTrait failureTrait = trialCard.Trial.FailureOutcome.CardTrait;

            if (failureTrait != null)
            {
                CardInfoTrait failureCardTrait = CreateTrait(m_failureTraitPivot, trialCard, failureTrait);
                failureCardTrait.SetTitle(m_failureTitle);
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab under the given pivot, fills it, records it for the next clear and
    /// returns it so the caller can add a title.
    /// </summary>
    private CardInfoTrait CreateTrait(Transform a_pivot, Card a_card, Card.CardTrait a_trait)
    { 
        CardInfoTrait traitContainer = ObjectUtils.Instantiate(m_cardInfoTraitPrefab, a_pivot) as CardInfoTrait;
        traitContainer.SetTrait(a_card, a_trait);
        m_cardInfoTraits.Add(traitContainer);

        return traitContainer;
    }
}
