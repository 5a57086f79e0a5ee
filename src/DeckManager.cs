using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A collection of static decks that represent data for a challenge.  Cards are physically stored
/// in one of these decks when they are not present.
/// </summary>
public class DeckManager : MonoBehaviour
{
    private static DeckManager m_instance = null;

    /// <summary>
    /// Every container is assigned in the inspector and is null otherwise. HideDecksAndSpreads
    /// calls straight into most of them, so those must be set.
    /// </summary>
    [SerializeField] private CardContainer m_startingDeck = null;
    [SerializeField] private CardContainer m_encounterDeck = null;
    [SerializeField] private CardContainer m_companionDeck = null;
    [SerializeField] private CardContainer m_monsterDeck = null;
    [SerializeField] private CardContainer m_equipmentDeck = null;
    [SerializeField] private CardContainer m_blessingDeck = null;
    [SerializeField] private CardContainer m_curseDeck = null;
    [SerializeField] private CardContainer m_offscreenContainer = null;
    [SerializeField] private CardContainer m_encounterContainer = null;
    [SerializeField] private CardContainer m_enemyContainer = null;
    [SerializeField] private CardContainer m_friendlyContainer = null;
    [SerializeField] private CardContainer m_inventoryContainer = null;
    [SerializeField] private StatHand m_statHand = null;
    [SerializeField] private CompanionHand m_playerCompanionHand = null;
    [SerializeField] private CardContainer m_playerChallengeHand = null;
    [SerializeField] private CardContainer m_wheelSpinContainer = null;
    [SerializeField] private CardContainer m_wheelDrawContainer = null;
    [SerializeField] private CardContainer m_mapShuffleContainer = null;
    [SerializeField] private CardContainer m_offscreenHandContainer = null;
    [SerializeField] private CardContainer m_gainDeck = null;
    [SerializeField] private CardContainer m_painDeck = null;
    [SerializeField] private CardSetModifierContainer m_cardSetModifierContainer = null;
    [SerializeField] private CardContainer m_offscreenContainerFortune = null;
    [SerializeField] private CardContainer m_fortune = null;
    [SerializeField] private CardContainer m_dealerDeck = null;
    [SerializeField] private CardContainer m_tokenContainer = null;
    [SerializeField] private CardContainer m_reserveDeck = null;
    [SerializeField] private CardContainer m_encounterDiscardDeck = null;
    [SerializeField] private CardContainer m_monsterDiscardDeck = null;
    [SerializeField] private CardContainer m_equipmentDiscardDeck = null;
    [SerializeField] private CardContainer m_blessingDiscardDeck = null;
    [SerializeField] private CardContainer m_curseDiscardDeck = null;
    [SerializeField] private CardContainer m_supplyDiscardDeck = null;
    [SerializeField] private CardContainer m_painDiscardDeck = null;
    [SerializeField] private CardContainer m_genericDiscardDeck = null;
    [SerializeField] private Transform m_discardNode = null;
    [SerializeField] private CardContainer m_playerOutOfActionContainer = null;
    [SerializeField] private CardContainer m_displayContainer = null;
    [SerializeField] private CardContainer m_pendulumContainer = null;
    [SerializeField] private CardContainer m_campfireDeck = null;
    [SerializeField] private CardContainer m_tokenRewardStackContainer = null;
    [SerializeField] private CardContainer m_diceContainer = null;
    [SerializeField] private CardContainer m_banishDeck = null;
    [SerializeField] private CardContainer m_combatIntroContainer = null;
    [SerializeField] private CardContainer m_challengeMapCampIntroContainer = null;
    [SerializeField] private DealSequenceCardContainerController m_dealSequenceController = null;
    [SerializeField] private CardContainer m_tableChallengeContainer = null;
    [SerializeField] private CardContainer m_encounterStockpile = null;
    [SerializeField] private CardContainer m_encounterStockpileDiscard = null;
    [SerializeField] private CardContainer m_equipmentStockpile = null;
    [SerializeField] private CardContainer m_equipmentStockpileDiscard = null;
    [SerializeField] private CardContainer m_playerTrialDeck = null;
    [SerializeField] private CardContainer m_trialDeck = null;
    [SerializeField] private CardContainer m_trialDiscardDeck = null;
    [SerializeField] private CardContainer m_rewardDeck = null;
    [SerializeField] private CardContainer m_trialBossDeck = null;
    [SerializeField] private CardContainer m_mapDeck = null;

    /// <summary>
    /// The instance associated with the current challenge
    /// </summary>
    public static DeckManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Where cards go when they are not in any other container
    /// </summary>
    public CardContainer OffscreenContainer
    {
        get
        {
            return m_offscreenContainer;
        }
    }

    /// <summary>
    /// Where encounters are laid out on the map - allows for decks to be hidden behind
    /// </summary>
    public CardContainer EncounterContainer
    {
        get
        {
            return m_encounterContainer;
        }
    }

    /// <summary>
    /// Where monsters go after the player causes the nemesis to reinforce - allows for decks to be hidden behind
    /// </summary>
    public CardContainer EnemyContainer
    {
        get
        {
            return m_enemyContainer;
        }
    }

    /// <summary>
    /// Where friends go in the rules "P: Draw a friend"
    /// </summary>
    public CardContainer FriendlyContainer
    {
        get
        {
            return m_friendlyContainer;
        }
    }

    /// <summary>
    /// Where the starting deck cards stay
    /// </summary>
    public CardContainer StartingDeck
    {
        get
        {
            return m_startingDeck;
        }
    }

    /// <summary>
    /// Where the equipment deck cards reside
    /// </summary>
    public CardContainer EquipmentDeck
    {
        get
        {
            return m_equipmentDeck;
        }
    }

    /// <summary>
    /// Where the encounters go
    /// </summary>
    public CardContainer EncounterDeck
    {
        get
        {
            return m_encounterDeck;
        }
    }

    /// <summary>
    /// Where the monster spawn rules go
    /// </summary>
    public CardContainer MonsterDeck
    {
        get
        {
            return m_monsterDeck;
        }
    }

    /// <summary>
    /// Where the companion cards go
    /// </summary>
    public CardContainer CompanionDeck
    {
        get
        {
            return m_companionDeck;
        }
    }
    /// <summary>
    /// Where the blessing cards go
    /// </summary>
    public CardContainer BlessingDeck
    {
        get
        {
            return m_blessingDeck;
        }
    }
    /// <summary>
    /// Where the curse cards go
    /// </summary>
    public CardContainer CurseDeck
    {
        get
        {
            return m_curseDeck;
        }
    }

    /// <summary>
    /// Put things in here that end up in the player's inventory
    /// </summary>
    public CardContainer InventoryContainer
    {
        get
        {
            return m_inventoryContainer;
        }
    }

    /// <summary>
    /// Where the player's stat cards go
    /// </summary>
    public StatHand StatHand
    {
        get
        {
            return m_statHand;
        }
    }

    /// <summary>
    /// Where the player's companions go
    /// </summary>
    public CompanionHand PlayerCompanionHand
    {
        get
        {
            return m_playerCompanionHand;
        }
    }

    /// <summary>
    /// The battle hand: the container of the player's companion hand
    /// </summary>
    public CardContainer BattleHandPanel
    {
        get
        {
            return m_playerCompanionHand.Container;
        }
    }

    /// <summary>
    /// The list of equipped utility cards: the inventory container
    /// </summary>
    public CardContainer EquippedUtilityCardListPanel
    {
        get
        {
            return m_inventoryContainer;
        }
    }

    /// <summary>
    /// Where the player's cards (aside from stats and equipment) go
    /// </summary>
    public CardContainer PlayerChallengeHand
    {
        get
        {
            return m_playerChallengeHand;
        }
    }

    /// <summary>
    /// Decks should be place here to draw cards when the wheel is spun.  This makes the 
    /// decks appear in the wheel.
    /// </summary>
    public CardContainer WheelSpinContainer
    {
        get
        {
            return m_wheelSpinContainer;
        }
    }

    /// <summary>
    /// Decks should be place here to draw cards when the wheel is settling.  This makes the decks
    /// appear in the wheel.
    /// </summary>
    public CardContainer WheelDrawContainer
    {
        get
        {
            return m_wheelDrawContainer;
        }
    }

    /// <summary>
    /// Decks should be placed here to draw cards to shuffle a hex.  Cards moved to this location first face
    /// down, then face up, then they move to the hex shuffle spot.
    /// </summary>
    public CardContainer MapShuffleContainer
    {
        get
        {
            return m_mapShuffleContainer;
        }
    }

    /// <summary>
    /// Where hidden cards go - player hover over will show one at a time for a decent amount of time
    /// until the next hides the previous
    /// </summary>
    public CardContainer OffscreenHandContainer
    {
        get
        {
            return m_offscreenHandContainer;
        }
    }

    /// <summary>
    /// Where the gain deck resides
    /// </summary>
    public CardContainer GainDeck
    {
        get
        {
            return m_gainDeck;
        }
    }

    /// <summary>
    /// Where the pain cards reside
    /// </summary>
    public CardContainer PainDeck
    {
        get
        {
            return m_painDeck;
        }
    }

    /// <summary>
    /// Where card set modifiers go
    /// </summary>
    public CardSetModifierContainer CardSetModifierContainer
    {
        get
        {
            return m_cardSetModifierContainer;
        }
    }

    /// <summary>
    /// Where a fortune's cards wait offscreen before they are dealt
    /// </summary>
    public CardContainer OffscreenContainerFortune
    {
        get
        {
            return m_offscreenContainerFortune;
        }
    }

    /// <summary>
    /// Where the fortune deck resides
    /// </summary>
    public CardContainer Fortune
    {
        get
        {
            return m_fortune;
        }
    }

    /// <summary>
    /// Where the dealer deck cards go
    /// </summary>
    public CardContainer DealerDeck
    {
        get
        {
            return m_dealerDeck;
        }
    }

    /// <summary>
    /// Tokens go here
    /// </summary>
    public CardContainer TokenContainer
    {
        get
        {
            return m_tokenContainer;
        }
    }

    /// <summary>
    /// Reserve cards from combat - face up and offscreen
    /// </summary>
    public CardContainer ReserveDeck
    {
        get
        {
            return m_reserveDeck;
        }
    }

    /// <summary>
    /// Where the encounter discard pile resides
    /// </summary>
    public CardContainer EncounterDiscardDeck
    {
        get
        {
            return m_encounterDiscardDeck;
        }
    }

    /// <summary>
    /// Where the monster discard pile resides
    /// </summary>
    public CardContainer MonsterDiscardDeck
    {
        get
        {
            return m_monsterDiscardDeck;
        }
    }

    /// <summary>
    /// Where the equipment discard pile resides
    /// </summary>
    public CardContainer EquipmentDiscardDeck
    {
        get
        {
            return m_equipmentDiscardDeck;
        }
    }

    /// <summary>
    /// Where the blessing discard pile resides
    /// </summary>
    public CardContainer BlessingDiscardDeck
    {
        get
        {
            return m_blessingDiscardDeck;
        }
    }

    /// <summary>
    /// Where the curse discard pile resides
    /// </summary>
    public CardContainer CurseDiscardDeck
    {
        get
        {
            return m_curseDiscardDeck;
        }
    }

    /// <summary>
    /// Where the supply discard pile resides
    /// </summary>
    public CardContainer SupplyDiscardDeck
    {
        get
        {
            return m_supplyDiscardDeck;
        }
    }

    /// <summary>
    /// Where the pain discard pile resides
    /// </summary>
    public CardContainer PainDiscardDeck
    {
        get
        {
            return m_painDiscardDeck;
        }
    }

    /// <summary>
    /// Where the generic discard pile resides
    /// </summary>
    public CardContainer GenericDiscardDeck
    {
        get
        {
            return m_genericDiscardDeck;
        }
    }

    /// <summary>
    /// Where the table containers in decks may go to discard
    /// </summary>
    public Transform DiscardNode
    {
        get
        {
            return m_discardNode;
        }
    }

    /// <summary>
    /// Where cards go when the player is dead
    /// </summary>
    public CardContainer PlayerOutOfActionContainer
    {
        get
        {
            return m_playerOutOfActionContainer;
        }
    }

    /// <summary>
    /// Where the display cards go
    /// </summary>
    public CardContainer DisplayContainer
    {
        get
        {
            return m_displayContainer;
        }
    }

    /// <summary>
    /// Where pendulum cards go
    /// </summary>
    public CardContainer PendulumContainer
    {
        get
        {
            return m_pendulumContainer;
        }
    }

    /// <summary>
    /// Where campfire cards go
    /// </summary>
    public CardContainer CampfireDeck
    {
        get
        {
            return m_campfireDeck;
        }
    }

    /// <summary>
    /// These get moved to the challenge hand for rewards
    /// </summary>
    public CardContainer TokenRewardStackContainer
    {
        get
        {
            return m_tokenRewardStackContainer;
        }
    }

    /// <summary>
    /// Where the dice will reside
    /// </summary>
    public CardContainer DiceContainer
    {
        get
        {
            return m_diceContainer;
        }
    }

    /// <summary>
    /// Where dealer cards go after being banished
    /// </summary>
    public CardContainer BanishDeck
    {
        get
        {
            return m_banishDeck;
        }
    }

    /// <summary>
    /// Where the intro card for combat goes
    /// </summary>
    public CardContainer CombatIntroContainer
    {
        get
        {
            return m_combatIntroContainer;
        }
    }

    /// <summary>
    /// Where the intro card for a challenge map camp goes
    /// </summary>
    public CardContainer ChallengeMapCampIntroContainer
    {
        get
        {
            return m_challengeMapCampIntroContainer;
        }
    }

    /// <summary>
    /// The deal sequence controller should reside here
    /// </summary>
    public DealSequenceCardContainerController DealSequenceController
    {
        get
        {
            return m_dealSequenceController;
        }
    }

    /// <summary>
    /// Where alternative table challenge cards reside
    /// </summary>
    public CardContainer TableChallengeContainer
    {
        get
        {
            return m_tableChallengeContainer;
        }
    }

    /// <summary>
    /// Challenges with a single file for encounter and equipment will have these updated at challenge start
    /// </summary>
    public CardContainer EncounterStockpile
    {
        get
        {
            return m_encounterStockpile;
        }
    }

    /// <summary>
    /// Challenges with a single file for encounter and equipment will have these updated at challenge start
    /// </summary>
    public CardContainer EncounterStockpileDiscard
    {
        get
        {
            return m_encounterStockpileDiscard;
        }
    }

    /// <summary>
    /// Challenges with a single file for encounter and equipment will have these updated at challenge start
    /// </summary>
    public CardContainer EquipmentStockpile
    {
        get
        {
            return m_equipmentStockpile;
        }
    }

    /// <summary>
    /// Challenges with a single file for encounter and equipment will have these updated at challenge start
    /// </summary>
    public CardContainer EquipmentStockpileDiscard
    {
        get
        {
            return m_equipmentStockpileDiscard;
        }
    }

    /// <summary>
    /// Where the player's trial deck resides
    /// </summary>
    public CardContainer PlayerTrialDeck
    {
        get
        {
            return m_playerTrialDeck;
        }
    }

    /// <summary>
    /// The trial sheet of the side bar: the player's trial deck
    /// </summary>
    public CardContainer SideBarTrialSheetPanel
    {
        get
        {
            return m_playerTrialDeck;
        }
    }

    /// <summary>
    /// Where the trials go
    /// </summary>
    public CardContainer TrialDeck
    {
        get
        {
            return m_trialDeck;
        }
    }

    /// <summary>
    /// Where the trial discard pile resides
    /// </summary>
    public CardContainer TrialDiscardDeck
    {
        get
        {
            return m_trialDiscardDeck;
        }
    }

    public CardContainer RewardDeck
    {
        get
        {
            return m_rewardDeck;
        }
    }

    public CardContainer TrialBossDeck
    {
        get
        {
            return m_trialBossDeck;
        }
    }

    public CardContainer MapDeck
    {
        get
        {
            return m_mapDeck;
        }
    }

    /// <summary>
    /// List of card containers that should be located on the table
    /// </summary>
    public IEnumerable<CardContainer> TableDecks
    {
        get
        {
            // Yields the same eleven containers, in the same order, as DiscardDecks, but through
            // the properties. A container added to one of the two lists is not picked up by the
            // other.
            yield return EncounterDiscardDeck;
            yield return MonsterDiscardDeck;
            yield return EquipmentDiscardDeck;
            yield return BlessingDiscardDeck;
            yield return CurseDiscardDeck;
            yield return SupplyDiscardDeck;
            yield return PainDiscardDeck;
            yield return GenericDiscardDeck;
            yield return EncounterStockpileDiscard;
            yield return EquipmentStockpileDiscard;
            yield return TrialDiscardDeck;
        }
    }

    /// <summary>
    /// All container associated with discarded cards
    /// </summary>
    public IEnumerable<CardContainer> DiscardDecks
    {
        get
        {
            // IsDiscardContainer relies on this list, so a discard pile left out here is not
            // recognised as one.
            yield return m_encounterDiscardDeck;
            yield return m_monsterDiscardDeck;
            yield return m_equipmentDiscardDeck;
            yield return m_blessingDiscardDeck;
            yield return m_curseDiscardDeck;
            yield return m_supplyDiscardDeck;
            yield return m_painDiscardDeck;
            yield return m_genericDiscardDeck;
            yield return m_encounterStockpileDiscard;
            yield return m_equipmentStockpileDiscard;
            yield return m_trialDiscardDeck;
        }
    }

    /// <summary>
    /// The last DeckManager to run Awake becomes Instance, and other classes reach every deck
    /// through it.
    /// </summary>
    private void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// Clears Instance whichever DeckManager is destroyed. Instance then stays null until another
    /// one wakes.
    /// </summary>
    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Creates a card of a_card in the offscreen container, a step at a time
    /// </summary>
    public IEnumerator CreateEntry(Card a_card)
    {
        return Card.Create(a_card, OffscreenContainer, (card) => { });
    }

    /// <summary>
    /// Hides every deck, hand, map slot with its spices, the player counter, the pins and the
    /// tokens when tf is true, and shows them when tf is false. Events are silenced at the start of
    /// hiding and unsilenced only at the end of showing, so each call with true needs a later call
    /// with false or events stay silenced.
    /// </summary>
    public void HideDecksAndSpreads(bool tf)
    {
        if (tf)
        {
            // Silenced before the first Hide call so that none of the hides below raise events.
            Fentera.EventManager.SilenceEvents();
            m_startingDeck.Hide();
            m_encounterDeck.Hide();
            m_monsterDeck.Hide();
            m_companionDeck.Hide();
            m_equipmentDeck.Hide();
            m_dealerDeck.Hide();
            m_gainDeck.Hide();
            m_painDeck.Hide();
            m_blessingDeck.Hide();
            m_curseDeck.Hide();
            m_offscreenContainer.Hide();
            m_reserveDeck.Hide();
            m_campfireDeck.Hide();
            m_enemyContainer.Hide();
            m_friendlyContainer.Hide();
            m_inventoryContainer.Hide();
            m_playerChallengeHand.Hide();
            m_mapDeck.Hide();
            // The companion hand and the stat hand each own a visible and a hidden container, and
            // both are toggled.
            PlayerCompanionHand.Container.Hide();
            PlayerCompanionHand.HiddenContainer.Hide();
            StatHand.Container.Hide();
            StatHand.HiddenContainer.Hide();
            m_encounterContainer.Hide();
            m_displayContainer.Hide();
            List<MapLayoutSlot> slots = Map.Instance.MapLayout.Slots;
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].Hide();
                // Each slot's spices are hidden with the slot itself.
                foreach (Spice spice in slots[i].Spices)
                {
                    spice.Hide();
                }
            }

            // The player counter and the challenge map are optional and are skipped when absent.
            if (Map.Instance != null && Map.Instance.PlayerCounter != null)
            {
                Map.Instance.PlayerCounter.Hide();
            }

            if (ChallengeMap.Instance != null)
            {
                ChallengeMap.Instance.HidePins();
            }
            TokenManager.Instance.HideTokens();

        }
        else
        {
            m_startingDeck.Show();
            m_encounterDeck.Show();
            m_monsterDeck.Show();
            m_companionDeck.Show();
            m_equipmentDeck.Show();
            m_dealerDeck.Show();
            m_gainDeck.Show();
            m_painDeck.Show();
            m_blessingDeck.Show();
            m_curseDeck.Show();
            m_offscreenContainer.Show();
            m_reserveDeck.Show();
            m_campfireDeck.Show();
            m_enemyContainer.Show();
            m_friendlyContainer.Show();
            m_inventoryContainer.Show();
            m_playerChallengeHand.Show();
            m_mapDeck.Show();
            PlayerCompanionHand.Container.Show();
            PlayerCompanionHand.HiddenContainer.Show();
            StatHand.Container.Show();
            StatHand.HiddenContainer.Show();
            m_encounterContainer.Show();
            m_displayContainer.Show();
            List<MapLayoutSlot> slots = Map.Instance.MapLayout.Slots;
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].Show();
                foreach (Spice spice in slots[i].Spices)
                {
                    spice.Show();
                }
            }

            if (Map.Instance != null && Map.Instance.PlayerCounter != null)
            {
                Map.Instance.PlayerCounter.Show();
            }

            if (ChallengeMap.Instance != null)
            {
                ChallengeMap.Instance.ShowPins();
            }
            TokenManager.Instance.ShowTokens();
            // Unsilenced last, after everything is visible again, so the Show calls above also run
            // with events silenced.
            Fentera.EventManager.UnsilenceEvents();
        }

    }

    /// <summary>
    /// Get the default deck container for a card
    /// </summary>
    /// <param name="a_card">Card to inquire about</param>
    /// <returns>Offscreen container if unknown, otherwise the appropriate deck</returns>
    public CardContainer GetDefaultContainer(Card a_card)
    {
        // a_card must not be null. Only its CardType decides the container.
        return GetDefaultContainer(a_card.CardType);
    }

    /// <summary>
    /// Get the default deck container for a type of card
    /// </summary>
    /// <param name="a_cardType">Type of card to inquire about</param>
    /// <returns>Offscreen container if unknown, otherwise the appropriate deck</returns>
    public CardContainer GetDefaultContainer(CardType a_cardType)
    {
        // Trial and Adventure share the trial deck, and any type not listed falls back to the
        // offscreen container. Gain cards return to GainDeck here but are discarded to the supply
        // pile in GetDiscardDeck.
        switch (a_cardType)
        {
            case CardType.Encounter:
                return EncounterDeck;
            case CardType.Monster:
                return MonsterDeck;
            case CardType.Equipment:
                return EquipmentDeck;
            case CardType.Gain:
                return GainDeck;
            case CardType.Blessing:
                return BlessingDeck;
            case CardType.Curse:
                return CurseDeck;
            case CardType.Pain:
                return PainDeck;
            case CardType.Companion:
                return CompanionDeck;
            case CardType.Trial:
            case CardType.Adventure:
                return TrialDeck;
            default:
                return OffscreenContainer;
        }
    }

    /// <summary>
    /// Get the discard deck for a card
    /// </summary>
    /// <param name="a_cardType">Type of card to get the deck for</param>
    /// <returns>Discard deck</returns>
    public CardContainer GetDiscardDeck(CardType a_cardType)
    {
        // Companion cards have no discard pile and return straight to CompanionDeck, so
        // IsDiscardContainer is false for where they land. Gain cards go to the supply pile. Trial
        // and Adventure share one pile, and any unlisted type goes to the generic pile.
        switch (a_cardType)
        {
            case CardType.Encounter:
                return m_encounterDiscardDeck;
            case CardType.Monster:
                return m_monsterDiscardDeck;
            case CardType.Companion:
                return CompanionDeck;
            case CardType.Equipment:
                return m_equipmentDiscardDeck;
            case CardType.Gain:
                return m_supplyDiscardDeck;
            case CardType.Blessing:
                return m_blessingDiscardDeck;
            case CardType.Curse:
                return m_curseDiscardDeck;
            case CardType.Pain:
                return m_painDiscardDeck;
            case CardType.Trial:
            case CardType.Adventure:
                return TrialDiscardDeck;
            default:
                return m_genericDiscardDeck;
        }
    }

    /// <summary>
    /// Get the discard deck for a card
    /// </summary>
    /// <param name="a_card">Card to get the deck for</param>
    /// <returns>Discard deck</returns>
    public CardContainer GetDiscardDeck(Card a_card)
    {
        // a_card must not be null. Only its CardType decides the pile.
        return GetDiscardDeck(a_card.CardType);
    }

    /// <summary>
    /// Get if a container is a temporary discard deck
    /// </summary>
    /// <param name="a_container">Container to check</param>
    /// <returns>True if a discard deck, false otherwise</returns>
    public bool IsDiscardContainer(CardContainer a_container)
    {
        // Compares by reference against every DiscardDecks entry. A null argument matches any
        // discard field left unassigned.
        foreach (CardContainer discardContainer in DiscardDecks)
        {
            if (discardContainer == a_container)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fan out the player's hand
    /// </summary>
    /// <param name="a_snap">True to do it immediately, false to animate</param>
    public void ShowPlayerHand(bool a_snap, bool a_silent = false)
    {
        // a_silent only reaches the animated path. Snapping ignores it.
        if (a_snap)
        {
            StatHand.SnapShowHand();
            PlayerCompanionHand.SnapShowHand();
        }
        else
        {
            StatHand.ShowHand(a_silent);
            PlayerCompanionHand.ShowHand(a_silent);
        }
    }

    /// <summary>
    /// Hide the player's hand
    /// </summary>
    /// <param name="a_snap">True to do it immediately, false to animate</param>
    public void HidePlayerHand(bool a_snap, bool a_silent = false)
    {
        // a_silent only reaches the animated path. Snapping ignores it.
        if (a_snap)
        {
            StatHand.SnapHideHand();
            PlayerCompanionHand.SnapHideHand();
        }
        else
        {
            StatHand.HideHand(a_silent);
            PlayerCompanionHand.HideHand(a_silent);
        }
    }

    /// <summary>
    /// Any spawner cards go back to their decks
    /// </summary>
    /// <param name="a_container">Current container of cards</param>
    public void ReturnSpawnerCards(CardContainer a_container)
    {
        // Walks backward so that, when dealing or discarding takes a card out of
        // a_container.Cards, the indexes of the cards not yet visited stay valid.
        for (int i = a_container.Cards.Count - 1; i >= 0; i--)
        {
            Card card = a_container.Cards[i];
            // Monsters go to their discard pile. Cards that are neither monsters nor companions
            // stay in a_container.
            if (card is MonsterCard)
            {
                Card.Discard(card, null);
            }
            else if (card is CompanionCard)
            {
                CardContainer returnContainer = Instance.CompanionDeck;
                // The player's own companion returns to the player's companion hand instead of the
                // shared companion deck.
                if (card == Player.Instance.CompanionCard)
                {
                    returnContainer = m_playerCompanionHand.Container;
                }

                Card.Deal(card, returnContainer, null);
            }
        }
    }

    /// <summary>
    /// Only Encounter, Companion and Equipment have a stockpile, and Companion uses the normal
    /// companion deck. Any other type throws ArgumentOutOfRangeException with the type name as the
    /// parameter name.
    /// </summary>
    public CardContainer GetStockpileDeck(CardType a_cardType)
    {
        switch (a_cardType)
        {
            case CardType.Encounter:
                return m_encounterStockpile;
            case CardType.Companion:
                return CompanionDeck;
            case CardType.Equipment:
                return m_equipmentStockpile;
            default:
                throw new System.ArgumentOutOfRangeException(a_cardType.ToString());
        }
    }
}
