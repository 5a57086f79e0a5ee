using System.Collections.Generic;
using Fentera.Particles.Forces;
using UnityEngine;

/// <summary>
/// The ring of cards dealt at the start of a run or in the intro: the cards circle on the orbit
/// force until they are sent on. It knows how many cards the deal brings, announces through its
/// container's effects when the last has arrived, and gives some of the cards the ring's loop
/// sound.
/// </summary>
public class DealSequenceCardContainerController : CardParticleContainerController
{
    [SerializeField]
    private CardParticleOrbitForce m_orbitForce;

    /// <summary>
    /// How many cards carry the ring's loop sound.
    /// </summary>
    [SerializeField]
    private int m_numLoopCards = 3;

    [SerializeField]
    private string m_loopEffect = "deal_loop";

    [SerializeField]
    private string m_endEffect = "deal_sequence_end";

    private int m_totalCards;
    private bool m_animatingToEnd;
    private readonly List<Card> m_loopCards = new List<Card>();

    public CardParticleOrbitForce OrbitForce
    {
        get { return m_orbitForce; }
    }

    /// <summary>
    /// How many cards the deal brings to the ring.
    /// </summary>
    public int TotalCards
    {
        set { m_totalCards = value; }
    }

    /// <summary>
    /// From now on the ring waits for the deal's last card, and then plays its end effect.
    /// </summary>
    public void AnimateToEnd()
    {
        m_animatingToEnd = true;
    }

    /// <summary>
    /// Gives the loop sound to distinct cards picked at random; with fewer cards, to every card.
    /// Cards that had it before lose it.
    /// </summary>
    public void AddLoops()
    {
        foreach (Card card in m_loopCards)
        {
            if (card != null)
            {
                card.TriggerEffect(m_loopEffect + "_stop");
            }
        }
        m_loopCards.Clear();

        List<Card> candidates = new List<Card>(Cards);
        while (m_loopCards.Count < m_numLoopCards && candidates.Count > 0)
        {
            int index = Random.Range(0, candidates.Count);
            m_loopCards.Add(candidates[index]);
            candidates.RemoveAt(index);
        }

        foreach (Card card in m_loopCards)
        {
            card.TriggerEffect(m_loopEffect + "_start");
        }
    }

    protected override void Awake()
    {
        base.Awake();
        CardParticleWorld.Add(m_orbitForce);
    }

    /// <summary>
    /// A card dealt to the ring joins it, following a particle of the orbit.
    /// </summary>
    protected override void HandleCardTransitionIn(Card a_card)
    {
        Add(a_card);
        base.HandleCardTransitionIn(a_card);
    }

    protected override void Update()
    {
        base.Update();

        if (m_animatingToEnd && m_totalCards > 0 && Cards.Count >= m_totalCards)
        {
            m_animatingToEnd = false;
            Container.TriggerEffect(m_endEffect);
        }
    }

    protected override void OnCardRemoved(Card a_card)
    {
        m_loopCards.Remove(a_card);
        base.OnCardRemoved(a_card);
    }
}
