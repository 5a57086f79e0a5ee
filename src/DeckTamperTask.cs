/*
 * Adds freshly created cards to the deck through the shared DeckTamperer, as a NodeCanvas action.
 * On execution it creates one card per linked prefab and packs them into tamper data. It then
 * enqueues that data and runs the tamperer's coroutine, ending the action with success only after
 * that coroutine finishes. The data carries delegates, so the tamperer asks this task for a target
 * container and an insertion depth. GetCards separately reports the prefabs this task could add,
 * without creating anything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Tamper with Deck")]
[Category("Card")]
public class DeckTamperTask : ActionTask, ICardHolder
{
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_cardPrefabs = new BBParameter<List<CardLink>>();
        
    [SerializeField, HideInInspector]
    public BBParameter<int> m_depth = new BBParameter<int>();
    
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_random = new BBParameter<bool>(true);
    
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_transient = new BBParameter<bool>();

    [SerializeField, HideInInspector]
    public BBParameter<bool> m_allowTokenShardTransfer = new BBParameter<bool>();


    protected override void OnExecute()
    {
        base.OnExecute();

        StartCoroutine(Tamper());
    }

    private System.Collections.IEnumerator Tamper()
    {
        DeckTamperer tamper = CardTableManager.Instance.DeckTamperer;

        List<Card> cards = new List<Card>();
        // Each link is resolved and instantiated into the tamperer's deck-changes deck. Encounter
        // cards get the dealer mark, and the transient option flags the card data as instantiated
        // on demand.
        for( int i = 0; i < m_cardPrefabs.value.Count; i++ )
        {
            Card prefab = m_cardPrefabs.value[i].Resolve();
            Card card = Card.Create(prefab, tamper.DeckChangesDeck);
            if (card is EncounterCard)
            {
                card.SetMark(CardManager.Instance.DealerCardMark);
            }
            if( m_transient )
            {
                card.CardData.InstantiatedOnDemand = true;
            }
            cards.Add(card);
        }

        DeckTamperer.TamperData data = new DeckTamperer.TamperData()
        {
            Cards = cards,

            // Delegates
            GetTargetContainer = DeckManager.Instance.GetDefaultContainer,
            GetTargetIndex = GetTargetIndex,
        };

        // The current encounter's card becomes the starting card; the cast yields null when that
        // card is not an EncounterCard.
        if( m_allowTokenShardTransfer.value )
        {
            data.AllowTransfer = true;
            data.StartingCard = Encounter.Instance.Card as EncounterCard;
        }

        tamper.EnqueueTamperData(data);

        // Yielding on the nested coroutine keeps EndAction from running before the tamperer has
        // finished.
        Coroutine tamperCoroutine = StartCoroutine(tamper.Tamper());
        yield return tamperCoroutine;
        EndAction(true);
    }

    /// <summary>
    /// Random mode draws from 0 to depth inclusive, because the integer Range excludes its upper
    /// bound: depth 3 gives 0 to 3. The result is clamped to the container size, so with 2 cards it
    /// is at most 2.
    /// </summary>
    private int GetTargetIndex( CardContainer a_container )
    {
        int depth = m_depth.value;
        if( m_random.value )
        {
            depth = UnityEngine.Random.Range(0, depth + 1);
        }
        return Mathf.Min(depth, a_container.Cards.Count);
    }


    /// <summary>
    /// Lazily yields resolved, non-null prefabs. It yields nothing when the list is bound to the
    /// blackboard or is null.
    /// </summary>
    public IEnumerable<Card> GetCards()
    {
        // Pre-stage - check cards that may be added to the deck ...
        if (!m_cardPrefabs.useBlackboard && this.m_cardPrefabs.value != null)
        {
            for (int i = 0; i < m_cardPrefabs.value.Count; i++)
            {
                Card card = m_cardPrefabs.value[i].Resolve();
                if (card != null)
                {
                    yield return card;
                }
            }
        }
    }
}
