/*
 * Clears the whole card table at once. Every card on the map, in the player's equipped slots,
 * hands and decks is gathered into a swirling orbit of card particles. Each card that then touches
 * this object's collider is handed to a second, point-attracted group, and the cards in that group
 * are finally destroyed. Execute starts a chain of callbacks and coroutines: the map is discarded
 * first, then equipped cards are unequipped one at a time, then the remaining hands and decks are
 * dealt in together. Fields carry counters and card lists between these steps, and game events
 * stay suppressed from Execute until the caller's callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Fentera;
using Action = System.Action;
using Fentera.Particles;
using Fentera.Particles.Forces;
using UnityEngine;
using System.Linq;

public class CardTableDiscard : MonoBehaviour
{
    [SerializeField]
    private CardParticleContainerController m_orbitController;
    [SerializeField]
    private CardParticleOrbitForce m_orbitForce;
    /// <summary>
    /// Tweens started on the orbit force once the table cards are dealt; each entry carries a
    /// property, start and end values, a duration and an ease.
    /// </summary>
    [SerializeField]
    private CardParticleOrbitForce.OrbitPropertyTween[] m_orbitProperties;

    [SerializeField]
    private CardParticleContainerController m_pointController;
    [SerializeField]
    private CardParticlePointForce m_pointForce;
    
    /// <summary>
    /// Enabled only while a discard runs; once m_canExit is set, OnTriggerEnter uses it to move
    /// orbiting cards into the point group.
    /// </summary>
    [SerializeField]
    private Collider m_collider;

    [Header("Audio")]
    [SerializeField]
    private string m_soundPrefix = "swarm";
    /// <summary>
    /// Size bands for the swarm sound, compared against m_totalCards: up to m_smallSize cards is
    /// small, fewer than m_mediumSize is medium, anything else is large, and each band has its own
    /// number of looping cards.
    /// </summary>
    [SerializeField]
    private int m_smallSize = 10;
    [SerializeField]
    private int m_smallSizeTriggers = 3;
    [SerializeField]
    private int m_mediumSize = 25;
    [SerializeField]
    private int m_mediumSizeTriggers = 5;
    [SerializeField]
    private int m_largeSizeTriggers = 8;

    /// <summary>
    /// Cards that received a loop start effect; each one gets the matching stop effect when it
    /// leaves the orbit.
    /// </summary>
    private List<Card> m_audioTriggerCards = new List<Card>();

    /// <summary>
    /// Gates OnTriggerEnter so cards are not pulled out of the orbit while they are still being
    /// dealt in.
    /// </summary>
    private bool m_canExit = false;
    private int m_numAudioTriggers;
    /// <summary>
    /// Card count used to pick the swarm size; map cards are added in DiscardMap, table cards in
    /// DiscardTable.
    /// </summary>
    private int m_totalCards;
    private string m_swarmAudio;
    /// <summary>
    /// The first card to reach the orbit plays the swarm sound; null means no sound has started in
    /// this run.
    /// </summary>
    private Card m_swarmAudioCard;

    /// <summary>
    /// True while the staged discard callback chain is still running; BeginStagedDiscard polls it
    /// each frame.
    /// </summary>
    private bool m_stagedDiscard;
    /// <summary>
    /// Collects cards from the staged discard and from the hands and decks; it is created anew by
    /// BeginStagedDiscard and cleared at the end of DiscardTable.
    /// </summary>
    private List<Card> m_cardsToDiscard;

    /// <summary>
    /// Hooks each controller's force into its particle world and subscribes to card events. Both
    /// controllers share the position callback, while only the orbit controller reports removals.
    /// </summary>
    private void Start()
    {
        // Torus
        m_orbitController.CardParticleWorld.Add(m_orbitForce);
        m_orbitController.OnCardTransitionIn += OnOrbitCardTransitionIn;
        m_orbitController.OnCardAddedEvent += OnCardAddedToController;
        m_orbitController.OnCardRemovedEvent += OnCardRemovedFromOrbit;
        
        // Gravity Center
        m_pointController.CardParticleWorld.Add(m_pointForce);
        m_pointController.OnCardTransitionIn += OnPointCardTransitionIn;
        m_pointController.OnCardAddedEvent += OnCardAddedToController;
    }

    /// <summary>
    /// Entry point for a full discard; a_callback runs only after every card has left the orbit and
    /// the point group's cards are destroyed.
    /// </summary>
    public void Execute(Action a_callback)
    {
        m_canExit = false;
        m_collider.enabled = true;
        // Reset per-run state so the swarm size and audio source are chosen fresh for this run.
        m_swarmAudioCard = null;
        m_totalCards = 0;

        // Both suppression modes stay on until DiscardTable lifts them, in the same order, just
        // before a_callback.
        EventManager.SuppressEvents(EventManager.EventSuppressionMode.Silent);
        EventManager.SuppressEvents(EventManager.EventSuppressionMode.AllButMeta);

        // The map discard begins only once the player counter has been returned.
        Map.Instance.ReturnPlayerCounter(() => DiscardMap(a_callback));
    }

    private void DiscardMap(Action a_callback)
    {
        // Reset both particle worlds before new cards arrive.
        m_orbitController.CardParticleWorld.RespawnAllParticles();
        m_pointController.CardParticleWorld.RespawnAllParticles();

        // Map cards go straight into the orbit container without arranging, so the particle forces
        // decide where they sit.
        MapDiscard.DiscardData discardData = new MapDiscard.DiscardData() { Container = m_orbitController.Container, Arrange = false };
        Map map = Map.Instance;

        // Discard Map to Orbit
        for (int i = 0; i < map.MapLayout.Slots.Count; ++i)
        {
            MapLayoutSlot slot = map.MapLayout.Slots[i];
            // Map cards are counted before they are discarded; table cards are added to the same
            // total later in DiscardTable.
            m_totalCards += slot.Cards.Count;
        }

        // Discard Decks
        foreach (CardContainer discardDeck in DeckManager.Instance.DiscardDecks)
        {
            // Discard decks are cleared here rather than gathered into m_cardsToDiscard.
            discardDeck.Clear();
        }

        // DiscardTable starts only after the map layout reports that it is done.
        Map.Instance.DiscardMapLayout(discardData, () =>
        {
            StartCoroutine(DiscardTable(a_callback));
        });
    }

    /// <summary>
    /// Runs the rest of the discard as a coroutine. It performs the staged unequips, then deals the
    /// gathered cards to the orbit, then waits for every card to leave through the collider before
    /// cleaning up.
    /// </summary>
    private IEnumerator DiscardTable(Action a_callback)
    {
        DeckManager deckManager = DeckManager.Instance;

        // Wait a bit before Discarding other cards
        yield return StartCoroutine(BeginStagedDiscard());

        // Stat Hand Cards
        List<Card> statCards = deckManager.StatHand.Container.Cards;
        // Hand, hidden and campfire cards get TriggerDiscard before joining the batch; the deck
        // cards below are only gathered.
        for (int i = statCards.Count - 1; i >= 0; i--)
        {
            Card card = statCards[i];

            if (card != null)
            {
                card.TriggerDiscard();
                m_cardsToDiscard.Add(card);
            }
        }

        // Stat Hand Hidden Container Cards
        List<Card> statHandHiddenCards = deckManager.StatHand.HiddenContainer.Cards;
        for (int i = statHandHiddenCards.Count - 1; i >= 0; i--)
        {
            Card card = statHandHiddenCards[i];

            if (card != null)
            {
                card.TriggerDiscard();
                m_cardsToDiscard.Add(card);
            }
        }

        // Campfire Deck Can be any Card
        List<Card> campFireCards = deckManager.CampfireDeck.Cards;
        for (int i = campFireCards.Count - 1; i >= 0; i--)
        {
            Card card = campFireCards[i];

            if (card != null)
            {
                card.TriggerDiscard();
                m_cardsToDiscard.Add(card);
            }
        }

        // Equipment Deck
        GetCardsForReset(deckManager.EquipmentDeck.Cards, m_cardsToDiscard);

        // Companion Deck
        GetCardsForReset(deckManager.CompanionDeck.Cards, m_cardsToDiscard);

        // Encounter Deck
        GetCardsForReset(deckManager.EncounterDeck.Cards, m_cardsToDiscard);

        // Trial Deck
        GetCardsForReset(deckManager.TrialDeck.Cards, m_cardsToDiscard);
        
        // Starts the torus effect before the batch deal so it is already playing as cards fly in.
        m_orbitController.Container.TriggerEffect("discard_torus_start");

        // All gathered cards are dealt together, unarranged, into the orbit container within at
        // most one second.
        CardBatchDeal.Data dealData = new CardBatchDeal.Data()
        {
            Cards = m_cardsToDiscard,
            ToContainer = m_orbitController.Container,
            MaxTotalDuration = 1.0f,
            Arrange = false
        };

        // Table cards join the map cards in the total.
        m_totalCards += m_cardsToDiscard.Count;
        CardBatchDeal batchDeal = Card.Deal(dealData);

        // Add Loop Effect Triggers based on Card total
        AddLoops();

        // Torus has Random, Set it to Orbit
        CardParticleOrbitForce.OrbitPropertyTween[] tweens = m_orbitProperties;
        // Each configured tween is started on the orbit force; this loop does not wait for them to
        // finish.
        for (int i = 0; i < tweens.Length; ++i)
        {
            CardParticleOrbitForce.OrbitPropertyTween tween = tweens[i];
            CardParticleOrbitForce.TweenProperty(m_orbitForce, tween.Property, tween.StartValue, tween.EndValue, tween.Duration, tween.Ease);
        }

        // Wait for the batch deal to finish, then half a second more, before cards may leave the
        // orbit.
        while (!batchDeal.Done)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // From here on, OnTriggerEnter moves cards that touch the collider into the point group,
        // which drains the orbit container.
        m_canExit = true;

        // Wait until every card has left the orbit container; OnCardRemovedFromOrbit stops their
        // audio on the way out.
        while (m_orbitController.Container.Cards.Count > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // Turn Off Collider for other Cards

        m_collider.enabled = false;

        // Stop the Swarm Audio
        m_orbitController.Container.TriggerEffect("discard_torus_stop");
        
        // Each card in the point group is removed from its controller and released from the
        // container before its object is destroyed. The loop walks backwards so it stays valid if
        // releasing shortens Cards.
        CardContainer pointContainer = m_pointController.Container;
        for (int i = pointContainer.Cards.Count - 1; i >= 0; i--)
        {
            Card card = pointContainer.Cards[i];

            m_pointController.RemoveCard(card);
            pointContainer.ReleaseCard(card);

            Destroy(card.gameObject);
        }

        // Lift the suppression set in Execute and empty the shared list before handing control
        // back.
        EventManager.UnsuppressEvents(EventManager.EventSuppressionMode.Silent);
        EventManager.UnsuppressEvents(EventManager.EventSuppressionMode.AllButMeta);
        m_cardsToDiscard.Clear();
        a_callback();
    }

    /// <summary>
    /// Appends the non-null cards of a_cards to a_targetList in reverse order, without triggering
    /// any discard effect.
    /// </summary>
    private void GetCardsForReset(List<Card> a_cards, List<Card> a_targetList)
    {
        for (int i = a_cards.Count - 1; i >= 0; i--)
        {
            Card card = a_cards[i];

            if (card != null)
            {
                a_targetList.Add(card);
            }
        }
    }

    #region Torus Callbacks

    /// <summary>
    /// Adds the arriving card to the orbit simulation; the first card of a run becomes the swarm
    /// sound source.
    /// </summary>
    private void OnOrbitCardTransitionIn(Card a_card)
    {
        m_orbitController.Add(a_card);

        // First Card is the Sound source
        if (m_swarmAudioCard == null)
        {
            StartSwarmAudio(a_card);
        }
    }

    #endregion

    #region Point Callbacks

    private void OnPointCardTransitionIn(Card a_card)
    {
        m_pointController.Add(a_card);
    }

    #endregion

    #region Generic Particle Callbacks

    /// <summary>
    /// Shared by both controllers: the new particle starts at the card's current position and
    /// rotation, so it moves on from where the card already is.
    /// </summary>
    private void OnCardAddedToController(ref CardParticle a_particle, Card a_card)
    {
        // Set Particle Pos to Card Position
        a_particle.Position = a_card.transform.position;
        a_particle.Rotation = a_card.transform.rotation;
    }

    /// <summary>
    /// Ends the swarm sound when its source card leaves, and stops the loop of any card that
    /// AddLoops picked.
    /// </summary>
    private void OnCardRemovedFromOrbit(Card a_card)
    {
        if (a_card == m_swarmAudioCard)
        {
            StopSwarmAudio(a_card);
        }

        if(m_audioTriggerCards.Contains(a_card))
        {
            a_card.TriggerEffect(m_soundPrefix + "_loop_stop");
            ListExtensions.RemoveRef(m_audioTriggerCards, a_card);
        }
    }

    #endregion

    #region Transition to Point

    /// <summary>
    /// A card is moved to the point controller only after m_canExit is set, and only for colliders
    /// carrying a CardTemplate whose card is still in the orbit container, matched by reference.
    /// </summary>
    private void OnTriggerEnter(Collider a_collider)
    {
        if (!m_canExit)
        {
            return;
        }

        CardTemplate template = a_collider.GetComponent<CardTemplate>();

        if (template != null)
        {
            Card card = template.Card;

            // Only return Card if part of Orbit Container
            if (ListExtensions.ContainsRef(m_orbitController.Container.Cards, card))
            {
                CardParticleContainerController.Transfer(card, m_orbitController, m_pointController);
            }
        }
    }

    #endregion

    #region Audio

    /// <summary>
    /// Picks the sound band from m_totalCards as it stands when the first card arrives. With the
    /// defaults, 10 cards gives small with 3 loop triggers, 24 gives med with 5, and 25 gives large
    /// with 8. The effect name is prefix, band and suffix, for example swarm_med_start.
    /// </summary>
    private void StartSwarmAudio(Card a_card)
    {
        if (m_totalCards <= m_smallSize)
        {
            m_numAudioTriggers = m_smallSizeTriggers;
            m_swarmAudio = "small";
        }
        else if (m_totalCards > m_smallSize && m_totalCards < m_mediumSize)
        {
            m_numAudioTriggers = m_mediumSizeTriggers;
            m_swarmAudio = "med";
        }
        else
        {
            m_numAudioTriggers = m_largeSizeTriggers;
            m_swarmAudio = "large";
        }

        a_card.TriggerEffect(m_soundPrefix + "_" + m_swarmAudio + "_start");
        m_swarmAudioCard = a_card;
    }

    /// <summary>
    /// Uses the band stored by StartSwarmAudio so the stop effect matches the start effect;
    /// clearing the card lets the next run start a new sound.
    /// </summary>
    private void StopSwarmAudio(Card a_card)
    {
        a_card.TriggerEffect(m_soundPrefix + "_" + m_swarmAudio + "_stop");
        m_swarmAudioCard = null;
    }

    /// <summary>
    /// Chooses which orbiting cards play loop sounds, using the trigger count set by
    /// StartSwarmAudio. With fewer cards than triggers every card loops, so 5 cards and 8 triggers
    /// gives 5 loops.
    /// </summary>
    private void AddLoops()
    {
        List<Card> discarded = m_orbitController.Container.Cards;

        // Not Enough Cards, Trigger All
        if (discarded.Count < m_numAudioTriggers)
        {
            m_audioTriggerCards = new List<Card>(discarded);
        }
        else
        {
            // Otherwise random cards are drawn, redrawing any already picked, until the count is
            // reached; 30 cards and 8 triggers yields 8 different cards.
            m_audioTriggerCards = new List<Card>();

            // Randomly Trigger Loops from Cards
            for (int i = 0; i < m_numAudioTriggers; ++i)
            {
                Card triggerCard = null;

                while (triggerCard == null)
                {
                    Card card = discarded[UnityEngine.Random.Range(0, discarded.Count)];

                    if (!m_audioTriggerCards.Contains(card))
                    {
                        triggerCard = card;
                    }
                }

                m_audioTriggerCards.Add(triggerCard);
            }
        }

        // Trigger Loops
        for (int i = 0; i < m_audioTriggerCards.Count; ++i)
        {
            m_audioTriggerCards[i].TriggerEffect(m_soundPrefix + "_loop_start");
        }
    }

    #endregion

    #region Staged Discard

    /// <summary>
    /// Starts the callback chain of unequips and yields each frame until StagedDiscardComplete
    /// clears the flag; if every step finishes at once, the wait ends straight away. DiscardTable
    /// relies on this method to create m_cardsToDiscard.
    /// </summary>
    private IEnumerator BeginStagedDiscard()
    {
        m_stagedDiscard = true;
        m_cardsToDiscard = new List<Card>();

        DiscardBlessings();

        while (m_stagedDiscard)
        {
            yield return null;
        }
    }

    /// <summary>
    /// First link of the staged chain; each step passes the next one as its completion action:
    /// blessings, curses, utilities, equipped items, reserve, companion, then trials.
    /// </summary>
    private void DiscardBlessings()
    {
        Modifiers.Data modifierData = Player.Instance.ModifiersData;

        // Blessings
        DoDiscardModifiers(modifierData.Blessings.Count - 1, modifierData.Blessings, DiscardCurses);
    }

    private void DiscardCurses()
    {
        Modifiers.Data modifierData = Player.Instance.ModifiersData;

        // Curses
        DoDiscardModifiers(modifierData.Curses.Count - 1, modifierData.Curses, DiscardUtilities);
    }

    private void DiscardUtilities()
    {
        Utilities.Data utilityData = Player.Instance.UtilitiesData;

        // Utilities
        DoDiscardUtilities(utilityData.ModifierData.Count - 1, utilityData.ModifierData, DiscardEquipment);
    }

    /// <summary>
    /// EquippedCards is copied to an array first, so the indexes used across the asynchronous
    /// unequips do not depend on later changes to the list.
    /// </summary>
    private void DiscardEquipment()
    {
        Inventory.Data inventoryData = Player.Instance.InventoryData;

        // Equipment
        EquipmentCard[] equipped = inventoryData.EquippedCards.ToArray();
        DoDiscardEquipment(equipped.Length - 1, equipped, UnreserveEquipment);
    }

    /// <summary>
    /// Reserve cards are handled in one synchronous pass, with no callback to wait on, before the
    /// chain moves on.
    /// </summary>
    private void UnreserveEquipment()
    {
        Inventory.Data inventoryData = Player.Instance.InventoryData;
        
        // Unreserve any Reserved Equipment
        for (int i = inventoryData.Reserve.Count - 1; i >= 0; i--)
        {
            EquipmentCard card = inventoryData.Reserve[i];

            if (card != null)
            {
                card.TriggerDiscard();
                PlayerEquipment.Unreserve(card, null);
                m_cardsToDiscard.Add(card);
            }
        }

        DiscardCompanions();
    }

    private void DiscardCompanions()
    {
        CompanionCard card = Player.Instance.CompanionCard;
        DoDiscardCompanion(card, DiscardTrials);
    }

    private void DiscardTrials()
    {
        Trials.Data trialData = Player.Instance.TrialsData;

        DoDiscardTrialCards(trialData.TrialCards.Count - 1, trialData.TrialCards, StagedDiscardComplete);
    }

    private void StagedDiscardComplete()
    {
        m_stagedDiscard = false;
    }

    #region Helpers

    /// <summary>
    /// Works from a_index down to 0, one card per call. The next call is made from the unequip
    /// callback, so each unequip finishes before the next starts. Entries without a card are
    /// skipped at once, and going below 0 runs a_onComplete.
    /// </summary>
    private void DoDiscardModifiers(int a_index, List<Modifiers.ModifierData> a_toDiscard, Action a_onComplete)
    {
        if (a_index >= 0)
        {
            Modifiers.ModifierData data = a_toDiscard[a_index];

            if (data.Card != null)
            {
                ModifierCard card = data.Card;
                card.TriggerDiscard();
                m_cardsToDiscard.Add(card);
                PlayerModifiers.Unequip(card, (c, cc) => { DoDiscardModifiers(a_index - 1, a_toDiscard, a_onComplete); });
            }
            else
            {
                DoDiscardModifiers(a_index - 1, a_toDiscard, a_onComplete);
            }
        }
        else
        {
            a_onComplete();
        }
    }

    /// <summary>
    /// Same stepwise pattern as DoDiscardModifiers, applied to utility cards.
    /// </summary>
    private void DoDiscardUtilities(int a_index, List<Utilities.ModifierData> a_toDiscard, Action a_onComplete)
    {
        if (a_index >= 0)
        {
            Utilities.ModifierData data = a_toDiscard[a_index];

            if (data.Card != null)
            {
                UtilityCard card = data.Card;
                card.TriggerDiscard();
                m_cardsToDiscard.Add(card);
                PlayerUtilities.Unequip(card, (c, cc) => { DoDiscardUtilities(a_index - 1, a_toDiscard, a_onComplete); });
            }
            else
            {
                DoDiscardUtilities(a_index - 1, a_toDiscard, a_onComplete);
            }
        }
        else
        {
            a_onComplete();
        }
    }

    /// <summary>
    /// Same stepwise pattern over the array copy, passing 0.5 as the last argument to each unequip.
    /// </summary>
    private void DoDiscardEquipment(int a_index,  EquipmentCard[] a_toDiscard, Action a_onComplete)
    {
        if (a_index >= 0)
        {
            EquipmentCard card = a_toDiscard[a_index];
            card.TriggerDiscard();
            m_cardsToDiscard.Add(card);
            PlayerEquipment.Unequip(card, false, (c, cc) => { DoDiscardEquipment(a_index - 1, a_toDiscard, a_onComplete); }, 0.5f);
        }
        else
        {
            a_onComplete();
        }
    }

    /// <summary>
    /// Handles the single companion slot; with no companion the chain continues immediately.
    /// </summary>
    private void DoDiscardCompanion(CompanionCard a_companionCard, Action a_onComplete)
    {
        if (a_companionCard != null)
        {
            a_companionCard.TriggerDiscard();
            m_cardsToDiscard.Add(a_companionCard);
            PlayerCompanion.Unequip(a_companionCard, null, (c, cc) => { a_onComplete(); });
        }
        else
        {
            a_onComplete();
        }
    }

    /// <summary>
    /// Same stepwise pattern for trial cards, with the next step carried in the EquipData callback.
    /// </summary>
    private void DoDiscardTrialCards(int a_index, List<TrialCard> a_toDiscard, Action a_onComplete)
    {
        if (a_index >= 0)
        {
            TrialCard card = a_toDiscard[a_index];
            card.TriggerDiscard();
            m_cardsToDiscard.Add(card);
            PlayerTrials.EquipData data = new PlayerTrials.EquipData()
            {
                Card = card,
                Callback = c => { DoDiscardTrialCards(a_index - 1, a_toDiscard, a_onComplete); }
            };
            PlayerTrials.Unequip(data);
        }
        else
        {
            a_onComplete();
        }
    }

    #endregion

    #endregion
}
