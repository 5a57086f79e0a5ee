using UnityEngine;
using System.Collections.Generic;

using Fentera.Particles;

public class CardParticleContainerController : MonoBehaviour
{
    /// <summary>
    /// Passed by ref so handlers can edit the particle before Add writes it back into the world.
    /// </summary>
    public delegate void ParticleCardDelegate( ref CardParticle a_particle, Card a_card );

    [SerializeField]
    CardContainer m_container;

    [SerializeField]
    CardParticleWorld m_cardParticleWorld;

    // Card container event (card arrived, removed, etc.)
    public CardContainer.CardDelegate OnCardTransitionIn;
    public CardContainer.CardDelegate OnCardRemovedEvent;

    // cardparticlesystem event
    public ParticleCardDelegate OnCardAddedEvent;

    List<Card> m_cards = new List<Card>();

    public CardContainer Container
    {
        get { return m_container; }
    }

    public CardParticleWorld CardParticleWorld
    {
        get { return m_cardParticleWorld; }
    }

    public List<Card> Cards
    {
        get { return m_cards; }
    }

    protected virtual void Awake()
    {
        if (Container != null)
        {
            Container.CardTransitionInEvent += HandleCardTransitionIn;
        }
    }

    protected virtual void Start()
    {

    }

    void OnDestroy()
    {
        // events are invalid at this point, so
        // NEVER REMOVE CARDS FROM CONTAINERS ON DESTROY

        if (Container != null)
        {
            Container.CardTransitionInEvent -= HandleCardTransitionIn;
        }
    }

    protected virtual void Update()
    {
        // Make sure that the cardparticle matches the card's position and rotation	
        for (int i = 0; i < m_cards.Count; ++i)
        {
            // something is wrong in the code, remove it automatically
            if (m_cards[i] == null)
            {
                Debug.LogException(new System.Exception(
                            "CardParticleContainerController.Update(" + Time.frameCount + ") null card in " + this.name + ") removing it."));
                m_cards.RemoveAt(i);
                --i;
            }
            else
            {
                Transform transform = m_cards[i].transform;
                // Card i follows particle i. Cards and particles must keep the same order and
                // count.
                transform.position = m_cardParticleWorld.Particles[i].Position;
                transform.rotation = m_cardParticleWorld.Particles[i].Rotation;
            }
        }
    }

    protected virtual void HandleCardTransitionIn(Card a_card)
    {
        if (OnCardTransitionIn != null)
        {
            OnCardTransitionIn(a_card);
        }
    }

    // Move from one container to another
    public static void Transfer(Card a_card, CardParticleContainerController a_from, CardParticleContainerController a_to)
    {
        // We need to add the cardparticle to the "to" first, as it will copy the velocity, then carry it over.
        a_card.Container.ReleaseCard(a_card);
        // RemoveCard hands back the removed particle so its velocity can be carried over.
        var cardParticle = a_from.RemoveCard(a_card);
        // The card goes to the end of the target container, matching Add, which appends the card
        // and its particle.
        a_to.Container.AcquireCard(a_card, a_to.Container.Cards.Count);
        var newCardParticle = a_to.Add(a_card);
        newCardParticle.Velocity = cardParticle.Velocity;
        a_to.CardParticleWorld.Particles[a_to.Cards.Count - 1] = newCardParticle;
    }

    // Add an existing card to the container
    // The CP and card containers cannot have different lists
    public CardParticle Add(Card a_card)
    {
        // Create the underlying Card Particle
        m_cards.Add(a_card);

        m_cardParticleWorld.AddParticle();

        // AddParticle appends, so the new particle sits at the index of the card just added.
        var particle = m_cardParticleWorld.Particles[m_cards.Count - 1];

        // Fire the event so it can be overridden to set things like rotation ranges
        OnCardAdded(ref particle, a_card);

        // Handler edits were made on a local copy. Writing it back keeps them.
        m_cardParticleWorld.Particles[m_cards.Count - 1] = particle;

        return particle;
    }

    protected virtual void OnCardAdded(ref CardParticle a_particle, Card a_card)
    {
        if (OnCardAddedEvent != null)
        {
            OnCardAddedEvent(ref a_particle, a_card);
        }
    }

    /// container card removal,
    public CardParticle RemoveCard(Card a_card)
    {
        // Move the card's particle to the end, keeping the order of the rest, so RemoveParticle takes it.
        int index = m_cards.IndexOf(a_card);
        if (index >= 0)
        {
            var removed = m_cardParticleWorld.Particles[index];
            for (int j = index; j < m_cards.Count - 1; ++j)
            {
                m_cardParticleWorld.Particles[j] = m_cardParticleWorld.Particles[j + 1];
            }
            m_cardParticleWorld.Particles[m_cards.Count - 1] = removed;
        }
        var particle = m_cardParticleWorld.RemoveParticle();

        // Remove the card
        m_cards.RemoveRef(a_card);

        // Fire event
        OnCardRemoved(a_card);

        return particle;
    }

    protected virtual void OnCardRemoved(Card a_card)
    {
        if (OnCardRemovedEvent != null)
        {
            OnCardRemovedEvent(a_card);
        }
    }

    public virtual void PulseSpeed()
    {
    }

    public virtual void PulseSize()
    {
    }
}
