/*
 * Runs a character customisation screen in which each enabled option (gender, origin, style,
 * sigil, colour, warpaint) is a slot holding a stack of cards. InitFromSettings stores which
 * options are on, lays out the enabled slots and builds a shuffled pool of card instances per type
 * from the screen's card set plus the player's own customisation cards; it then initialises the
 * shared model display and forces a character update once that display reports it is initialised.
 * StartCustomisation registers the slot selectables and hands control to the state machine, which
 * received this object in Awake. Selections are written into TargetValues, and UpdateCharacter
 * reconciles style with gender, pushes the values to the model and copies them into CurrentValues.
 * The remaining public methods deal, reorder, move out and destroy the pooled cards, run the
 * reveal coroutines, and save and announce completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

public class UICustomisation : MonoBehaviour, ICardSetHolder
{
    /// <summary>
    /// One flag per slot: a false flag hides that slot, disables its collider, drops its type from
    /// the carousel order and keeps cards of that type out of the pool through ShouldAddCard. The
    /// Warpaint flag is also turned off in InitialiseSlots when the player owns no warpaint card.
    /// </summary>
    public struct CustomisationSettings
    {
        public bool Gender;
        public bool Origin;
        public bool Style;
        public bool Sigil;
        public bool Colour;
        public bool Warpaint;
    }

    [SerializeField]
    private UICustomisationStateMachine m_stateMachine;

    [SerializeField]
    private UISelectableGroup m_selectableGroup;

    [SerializeField]
    private CardSet m_customisationCardSet;
    [SerializeField]
    private Armour m_defaultArmour;

    [SerializeField]
    private UICustomisationSlot m_genderSlot;
    [SerializeField]
    private UICustomisationSlot m_originSlot;
    [SerializeField]
    private UICustomisationSlot m_styleSlot;
    [SerializeField]
    private UICustomisationSlot m_sigilSlot;
    [SerializeField]
    private UICustomisationSlot m_colourSlot;
    [SerializeField]
    private UICustomisationSlot m_warpaintSlot;

    [SerializeField]
    private UIGrid m_slotGrid;
    [SerializeField]
    private CarouselBrowser m_carouselBrowser;
    [SerializeField]
    private CardContainer m_cardStartContainer;
    [SerializeField]
    private DealSequenceCardContainerController m_cardEndContainer;

    [Header("Reveal Sequence")]
    [SerializeField]
    private float m_hoodAnimationDelay = 1f;
    [SerializeField]
    private float m_hoodLightsUpDelay = 1f;
    [SerializeField]
    private float m_hoodRemoveDelay = 1f;

    [Header("Grid Spacing")]
    [SerializeField]
    private Vector3 m_gridSpacing;
    [SerializeField]
    private Vector3 m_gridRotation;
    [SerializeField]
    private float m_totalGridSize;

    private UICustomisationSlot m_activeSlot;

    private CustomisedModelDisplay m_customModelDisplay;

    /// <summary>
    /// Current values are what the model displays; target values are the pending selection, copied
    /// into current by UpdateCharacter. Both are replaced with fresh snapshots in GenerateCards.
    /// </summary>
    private CustomisationValues m_currentValues = new CustomisationValues();
    private CustomisationValues m_targetValues = new CustomisationValues();

    // Toggles for what options to include in this customisation screen
    private CustomisationSettings m_customisationSettings;
    private PlayerGender m_prevGender;
    private PlayerEthnicity m_prevEthnicity;

    private int m_numSlots;
    /// <summary>
    /// Card instances created in GenerateCards, keyed by type and holding only types that passed
    /// ShouldAddCard. GetCards returns these lists directly when unfiltered, so callers that
    /// reorder them also reorder the pool.
    /// </summary>
    private Dictionary<CustomisationCard.CustomisationType, List<Card>> m_cardPool;
    /// <summary>
    /// Used by Init; every option is on except Sigil.
    /// </summary>
    public static CustomisationSettings DEFAULT_SETTINGS = new CustomisationSettings
    {
        Gender = true,
        Origin = true,
        Style = true,
        Sigil = false,
        Colour = true,
        Warpaint = true
    };

    /// <summary>
    /// Profile key under which GenerateCards stores how many customisation cards the player owns.
    /// </summary>
    public static string NUM_CUSTOMISATION_CARDS = "NUM_CUSTOMISATION_CARDS";


    public UICustomisationSlot ActiveSlot
    {
        get { return m_activeSlot; }
        set { m_activeSlot = value; }
    }

    public UISelectableGroup SelectableGroup
    {
        get { return m_selectableGroup; }
    }

    public UICustomisationSlot GenderSlot
    {
        get { return m_genderSlot; }
    }

    public UICustomisationSlot OriginSlot
    {
        get { return m_originSlot; }
    }

    public UICustomisationSlot StyleSlot
    {
        get { return m_styleSlot; }
    }

    public UICustomisationSlot SigilSlot
    {
        get { return m_sigilSlot; }
    }

    public UICustomisationSlot ColourSlot
    {
        get { return m_colourSlot; }
    }

    public UICustomisationSlot WarpaintSlot
    {
        get { return m_warpaintSlot; }
    }

    public CustomisationValues CurrentValues
    {
        get { return m_currentValues; }
    }

    public CustomisationValues TargetValues
    {
        get { return m_targetValues; }
    }

    public CardSet CardSet
    {
        get { return m_customisationCardSet; }
    }

    public CustomisedModelDisplay Model
    {
        get { return m_customModelDisplay; }
    }

    public int NumSlots
    {
        get { return m_numSlots; }
    }

    /// <summary>
    /// Re-reads the settings on each enumeration, so the Warpaint flag cleared in InitialiseSlots
    /// is reflected. The order here matches the order InitialiseSlots writes to the carousel order.
    /// </summary>
    public IEnumerable<UICustomisationSlot> Slots
    {
        get
        {
            if (m_customisationSettings.Gender)
                yield return m_genderSlot;
            if (m_customisationSettings.Origin)
                yield return m_originSlot;
            if (m_customisationSettings.Style)
                yield return m_styleSlot;
            if (m_customisationSettings.Sigil)
                yield return m_sigilSlot;
            if (m_customisationSettings.Colour)
                yield return m_colourSlot;
            if (m_customisationSettings.Warpaint)
                yield return m_warpaintSlot;
        }
    }


    public delegate void CustomisationDelegate();
    /// <summary>
    /// Raised by TriggerCustomisationComplete after the customisation has been saved.
    /// </summary>
    public CustomisationDelegate OnCustomisationComplete;

    /// <summary>
    /// Hides the character lights so the model stays unseen until an introduction calls
    /// ShowCharacter(true); the state machine is given its owner before any Init call.
    /// </summary>
    private void Awake()
    {
        ShowCharacter(false);
        m_stateMachine.Init(this);
    }

    public void Init()
    {
        InitFromSettings(DEFAULT_SETTINGS);
    }

    /// <summary>
    /// Settings must be stored before GenerateCards, because InitialiseSlots and ShouldAddCard read
    /// them.
    /// </summary>
    public void InitFromSettings(CustomisationSettings a_settings)
    {
        m_customisationSettings = a_settings;

        GenerateCards();

        m_customModelDisplay = CustomisationManager.Instance.CustomModelDisplay;
        m_customModelDisplay.Init();
        m_customModelDisplay.OnInitialised += OnCustomisationModelsInitialised;
    }

    /// <summary>
    /// The handler unsubscribes itself, so only the first OnInitialised after InitFromSettings
    /// forces an update, which applies the snapshot values to the model even though target and
    /// current are equal.
    /// </summary>
    private void OnCustomisationModelsInitialised()
    {
        m_customModelDisplay.OnInitialised -= OnCustomisationModelsInitialised;
        UpdateCharacter(true);
    }

    /// <summary>
    /// Adds the enabled slots' selectables in Slots order, then the group's fallthrough selectable
    /// last.
    /// </summary>
    private void InitSelectionGroups()
    {
        foreach (UICustomisationSlot slot in Slots)
        {
            SelectableGroup.Add(slot.Selectable);
        }

        SelectableGroup.Add(SelectableGroup.FallthroughSelectable);
    }

    public void StartCustomisation()
    {
        InitSelectionGroups();
        SetActiveState<UICustomisationState_In>();
    }

    public void SetActiveState<T>() where T : UICustomisationState
    {
        m_stateMachine.SetActiveState<T>();
    }

    /// <summary>
    /// Saving comes before the callback so the look is persisted before any listener reacts to
    /// completion.
    /// </summary>
    public void TriggerCustomisationComplete()
    {
        // This will ensure that any modified look state saves to file
        m_customModelDisplay.SaveCustomisation();

        if (OnCustomisationComplete != null)
        {
            OnCustomisationComplete();
        }
    }

    /// <summary>
    /// Builds the list of enabled types in fixed slot order, publishes it as the static carousel
    /// order and as NumSlots, then lays out the slots that are now active.
    /// </summary>
    private void InitialiseSlots()
    {
        List<CustomisationCard.CustomisationType> customisationTypes = new List<CustomisationCard.CustomisationType>();

        SetupSlot(GenderSlot, m_customisationSettings.Gender, ref customisationTypes);
        SetupSlot(OriginSlot, m_customisationSettings.Origin, ref customisationTypes);
        SetupSlot(StyleSlot, m_customisationSettings.Style, ref customisationTypes);
        SetupSlot(SigilSlot, m_customisationSettings.Sigil, ref customisationTypes);
        SetupSlot(ColourSlot, m_customisationSettings.Colour, ref customisationTypes);

        // Warpaint is dropped when no card of that type exists in the player's customisation card
        // set, even if the screen's own card set has some.
        if (m_customisationSettings.Warpaint)
        {
            List<Card> cards = Player.Instance.CustomisationCardSet.Cards;
            if (cards.FirstOrDefault(c => ((CustomisationCard)c).Type == CustomisationCard.CustomisationType.Warpaint) == null)
            {
                m_customisationSettings.Warpaint = false;
            }
        }
        SetupSlot(WarpaintSlot, m_customisationSettings.Warpaint, ref customisationTypes);

        // The carousel order is shared static state, so the latest InitialiseSlots call decides it
        // for every carousel state.
        UICustomisationState_ChooseCarousel.CUSTOMISATION_ORDER = customisationTypes.ToArray();
        m_numSlots = UICustomisationState_ChooseCarousel.CUSTOMISATION_ORDER.Length;

        AlignSlots();
    }

    /// <summary>
    /// Counts the active children, widens spacing.x to m_totalGridSize / active when the row would
    /// be shorter, then centres the row. Example: 4 active, spacing.x 0.5 and total 3: 2 &lt; 3, so
    /// spacing.x becomes 0.75, the span is 0.75 * 3 = 2.25, and the slots sit at x = -1.125,
    /// -0.375, 0.375 and 1.125.
    /// </summary>
    [ContextMenu("Update Grid")]
    private void AlignSlots()
    {
        int numChildren = m_slotGrid.transform.childCount;
        Vector3 pos = Vector3.zero;

        int activeSlots = 0;
        for (int i = 0; i < numChildren; i++)
        {
            Transform child = m_slotGrid.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                ++activeSlots;
            }
        }
        float totalGridSize = activeSlots * m_gridSpacing.x;

        // The widened spacing is stored back into the field, so later calls start from the new
        // value and never shrink it back.
        if (totalGridSize < m_totalGridSize)
        {
            m_gridSpacing.x = m_totalGridSize / activeSlots;
        }
        totalGridSize = m_gridSpacing.x * (activeSlots - 1);

        pos.x -= totalGridSize / 2;

        for (int i = 0; i < numChildren; i++)
        {
            Transform child = m_slotGrid.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                child.transform.localPosition = pos;
                pos += m_gridSpacing;

                child.transform.localRotation = Quaternion.Euler(m_gridRotation);
            }
        }
    }

    /// <summary>
    /// The type is listed only when the slot is enabled, while the collider and GameObject are
    /// switched on or off together either way; the slot's Selectable must carry a BoxCollider.
    /// </summary>
    private void SetupSlot(UICustomisationSlot a_slot, bool a_add, ref List<CustomisationCard.CustomisationType> a_typeList)
    {
        if (a_add)
        {
            a_typeList.Add(a_slot.CardType);
        }
        a_slot.Selectable.GetComponent<BoxCollider>().enabled = a_add;
        a_slot.gameObject.SetActive(a_add);
    }

    /// <summary>
    /// InitialiseSlots runs first so the Warpaint flag is final before ShouldAddCard filters the
    /// cards.
    /// </summary>
    private void GenerateCards()
    {
        InitialiseSlots();

        m_currentValues = new CustomisationValues();
        m_currentValues.SetToCurrentValues();

        m_targetValues = new CustomisationValues();
        m_targetValues.SetToCurrentValues();

        // working ones
        m_cardPool = new Dictionary<CustomisationCard.CustomisationType, List<Card>>();

        // ToList copies the set's cards, so adding the player's cards and shuffling leave the card
        // set itself untouched.
        var cards = CardSet.Cards.ToList();

        List<Card> ourCards = Player.Instance.CustomisationCardSet.Cards;
        cards.AddRange(ourCards);

        KeyData profileKeyData = ProfileManager.Instance.Profile.KeyData;
        profileKeyData.SetInt(NUM_CUSTOMISATION_CARDS, ourCards.Count);

        // Shuffling happens before bucketing, so each type's pool list starts in random order
        // until GetCards or SortStyleCards moves the matching card to the front.
        cards.Shuffle();

        for (int c = 0; c < cards.Count; c++)
        {
            CustomisationCard card = cards[c] as CustomisationCard;
            if (card != null && ShouldAddCard(card))
            {
                CustomisationCard instance = Card.Create(card, m_cardStartContainer, true, card.CardData) as CustomisationCard;
                ObjectUtils.SetLayerRecursively(instance.gameObject, gameObject.layer);

                // Colourable cards start out showing the colour currently chosen for their type:
                // hair colour for styles, warpaint colour for warpaint.
                if (card.CanHaveColour)
                {
                    switch (card.Type)
                    {
                        case CustomisationCard.CustomisationType.Style:
                            instance.DisplayColourIndex = m_currentValues.GetValue(CustomisationCard.CustomisationType.HairColour);
                            break;
                        case CustomisationCard.CustomisationType.Warpaint:
                            instance.DisplayColourIndex = m_currentValues.GetValue(CustomisationCard.CustomisationType.WarpaintColour);
                            break;
                    }
                }

                List<Card> orderedList;
                // The first card of a type creates that type's list; later cards append to it.
                if (!m_cardPool.TryGetValue(card.Type, out orderedList))
                {
                    orderedList = new List<Card>();
                }
                orderedList.Add(instance);
                m_cardPool[card.Type] = orderedList;
            }
        }
    }

    /// <summary>
    /// Builds extra instances of a colourable card, one per colour other than the one it shows,
    /// stepping the display index up by one each time. Example: with 4 hair colours and a style
    /// card showing colour 1, max is 3 and three cards are made, requesting indices 2, 3 and 4.
    /// Returns null when the card is not colourable, its style set has no colours, its warpaint
    /// index is negative, or its type is neither Style nor Warpaint.
    /// </summary>
    public List<Card> GetSubCards(CustomisationCard a_card)
    {
        if (a_card.CanHaveColour)
        {
            int currentIndex = 0;
            int max = 0;
            bool hasColours = false;
            switch (a_card.Type)
            {
                case CustomisationCard.CustomisationType.Style:
                    PlayerStyleSet styleSet = null;
                    // A card for the player's current gender uses the already loaded gender set; a
                    // card for the other gender loads that gender's set to reach its style set.
                    if (Player.Instance.Customisation.Gender == a_card.Gender)
                    {
                        styleSet = Player.Instance.Customisation.GenderSet.LoadStyleSet(a_card.GenderStyleIndex);
                    }
                    else
                    {
                        PlayerGenderSet genderSet = Player.Instance.Customisation.LoadGenderSet(a_card.Gender);
                        styleSet = genderSet.LoadStyleSet(a_card.GenderStyleIndex);
                    }

                    hasColours = styleSet.m_hasColour;
                    max = Player.Instance.Customisation.NumHairColours - 1;
                    currentIndex = a_card.DisplayColourIndex;
                    break;

                case CustomisationCard.CustomisationType.Warpaint:
                    hasColours = a_card.GenderStyleIndex >= 0;
                    max = Player.Instance.Customisation.NumWarpaintColours - 1;
                    currentIndex = a_card.DisplayColourIndex;
                    break;
            }

            if (hasColours)
            {
                List<Card> cards = new List<Card>();
                // Runs max times, one fewer than the colour count, because the original card
                // already shows one colour.
                for (int i = 0; i < max; ++i)
                {
                    ++currentIndex;
                    CustomisationCard instance = Card.Create(a_card.CardData, m_cardStartContainer, true) as CustomisationCard;
                    ObjectUtils.SetLayerRecursively(instance.gameObject, gameObject.layer);
                    instance.DisplayColourIndex = currentIndex;
                    currentIndex = instance.DisplayColourIndex; // Just in case we loop
                    // The suffix appended to the name is the stored colour index, so sibling cards
                    // can be told apart by name.
                    instance.name += "_" + instance.DisplayColourIndex;
                    cards.Add(instance);
                }

                return cards;
            }
        }

        return null;
    }

    /// <summary>
    /// Copies the slot container's current cards into the pool, so the pool follows the container's
    /// order and membership without sharing its list.
    /// </summary>
    public void RefreshFromSlot(CustomisationCard.CustomisationType a_cardType)
    {
        // We can use this to refresh the card pool
        m_cardPool[a_cardType] = new List<Card>(GetSlot(a_cardType).Container.Cards);
    }

    /// <summary>
    /// Deals each enabled slot its cards, starting at a duration of 1 and adding 2 / slot count per
    /// slot; Max(…, 1) avoids dividing by zero when no slot is enabled. Example: 5 slots give a
    /// step of 0.4 and durations 1.0, 1.4, 1.8, 2.2 and 2.6.
    /// </summary>
    public void DealCardsToStacks()
    {
        var slots = Slots;
        int numSlots = Mathf.Max(slots.Count(), 1);
        float start = 1.0f;

        float delay = 2.0f/numSlots;
        foreach (UICustomisationSlot slot in slots)
        {
            // When gender is not offered on this screen, the style stack is limited to cards for
            // the current gender.
            List<Card> cards = GetCards(slot.CardType, !m_customisationSettings.Gender);
            var cardBatch = new CardBatchDeal.Data
            {
                Cards = cards,
                ToContainer = slot.Container,
                Duration = start,
            };
            Card.Deal(cardBatch);
            start += delay;
        }
    }

    /// <summary>
    /// Sends every pooled card to the end container, back to front and without rearranging it.
    /// </summary>
    public void TransitionSceneOut()
    {
        foreach (var p in m_cardPool)
        {
            var cards = p.Value;
            var cardBatch = new CardBatchDeal.Data
            {
                Cards = cards,
                ToContainer = m_cardEndContainer.Container,
                Arrange = false,
                Direction = CardBatchDeal.Direction.BackToFront,
            };
            Card.Deal(cardBatch);
        }
    }

    /// <summary>
    /// Cleans the pool, then any cards still left in the start container, then the carousel
    /// browser's sub cards; the start container's list is copied first because CleanCards removes
    /// cards from their container while iterating.
    /// </summary>
    public void DestroyCards()
    {
        foreach (var p in m_cardPool)
        {
            var cards = p.Value;
            CleanCards(cards);
        }
        CleanCards(new List<Card>(m_cardStartContainer.Cards));
        m_carouselBrowser.DiscardSubCards();
    }

    /// <summary>
    /// Each card's motion is cancelled and its anchor caches are cleared, inactive children
    /// included, before it leaves its container and is destroyed, so no running motion acts on a
    /// removed card.
    /// </summary>
    private void CleanCards(List<Card> a_cards)
    {
        for (int i = 0; i < a_cards.Count; i++)
        {
            Card card = a_cards[i];
            // We'll just cancel everything here

            card.MotionController.Cancel();
            UIRect[] rects = card.gameObject.GetComponentsInChildren<UIRect>(true);
            foreach (UIRect rect in rects)
            {
                rect.ClearAnchorCache();
            }

            a_cards[i].Container.RemoveCard(a_cards[i], 0);
            ObjectUtils.Destroy(a_cards[i].gameObject);
        }
    }

    /// <summary>
    /// Waits slot by slot, in Slots order, until the slot holds a card and its first card has
    /// stopped moving; only that first card is checked. It never finishes if an enabled slot
    /// receives no card.
    /// </summary>
    public IEnumerator WaitForCards()
    {
        foreach (var customisationSlot in Slots)
        {
            // Get the initial card and wait for them to be dealt
            while (customisationSlot.Container.Cards.Count == 0)
            {
                yield return null;
            }

            // Wait for all cards to be dealt
            Card card = customisationSlot.Container.Cards[0];
            while (card.MotionController.IsMoving())
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// With the default delays the hood animation starts at 1 s, the lights come on at 2 s and the
    /// hood is hidden at 3 s.
    /// </summary>
    public IEnumerator DoFoolIntroduction()
    {
        yield return new WaitForSeconds(m_hoodAnimationDelay);
        // Open the hood
        m_customModelDisplay.CurrentModel.PlayAnimation(CustomisationModel.Anim_CustomizationHood);
        // Show lights
        yield return new WaitForSeconds(m_hoodLightsUpDelay);
        ShowCharacter(true);
        yield return new WaitForSeconds(m_hoodRemoveDelay);            
        // Hide hood
        m_customModelDisplay.CurrentModel.HideHood();
    }

    /// <summary>
    /// Plays the turn animation after one delay and does not switch the character lights on.
    /// </summary>
    public IEnumerator DoDefaultIntroduction()
    {
        yield return new WaitForSeconds(m_hoodAnimationDelay);
        m_customModelDisplay.CurrentModel.PlayAnimation(CustomisationModel.Anim_CustomisationTurn);
    }

    /// <summary>
    /// Types outside the six slot types, such as the hair and warpaint colour values, are never
    /// pooled.
    /// </summary>
    private bool ShouldAddCard(CustomisationCard a_card)
    {
        switch (a_card.Type)
        {
            case CustomisationCard.CustomisationType.Gender:
                return m_customisationSettings.Gender;
            case CustomisationCard.CustomisationType.Origin:
                return m_customisationSettings.Origin;
            case CustomisationCard.CustomisationType.Style:
                return m_customisationSettings.Style;
            case CustomisationCard.CustomisationType.Sigil:
                return m_customisationSettings.Sigil;
            case CustomisationCard.CustomisationType.Colour:
                return m_customisationSettings.Colour;
            case CustomisationCard.CustomisationType.Warpaint:
                return m_customisationSettings.Warpaint;
            default: return false;
        }
    }
    /// <summary>
    /// A filtered style request returns a new list sorted by style index; otherwise the pool's own
    /// list is returned and reordered in place. The type must have a pool entry, or the dictionary
    /// lookup throws.
    /// </summary>
    public List<Card> GetCards(CustomisationCard.CustomisationType a_type, bool a_filtered)
    {
        List<Card> cards;
        if (a_type == CustomisationCard.CustomisationType.Style && a_filtered == true)
        {
            cards = GetStyleCards((PlayerGender)m_currentValues.GetValue(CustomisationCard.CustomisationType.Gender));
        }
        else
        {
            cards = m_cardPool[a_type];
        }

        // Moves the card matching the current value to index 0; with no match the order stays
        // unchanged.
        Card topCard = FindTopCard(a_type, cards);
        if (topCard != null)
        {
            cards.Remove(topCard);
            cards.Insert(0, topCard);
        }
        return cards;
    }

    /// <summary>
    /// Matching differs by type: gender and origin compare the card's gender or ethnicity, style
    /// needs both the current gender and the style index, sigil and colour use CustomisationIndex,
    /// and warpaint uses GenderStyleIndex. Any other type, or no match, gives null.
    /// </summary>
    public Card FindTopCard(CustomisationCard.CustomisationType a_type, List<Card> a_cards)
    {
        int currentValue = m_currentValues.GetValue(a_type);

        switch (a_type)
        {
            case CustomisationCard.CustomisationType.Gender:
                {
                    return a_cards.Find(c => (int)((CustomisationCard)c).Gender == currentValue);
                }
            case CustomisationCard.CustomisationType.Origin:
                {
                    return a_cards.Find(c => (int)((CustomisationCard)c).Ethnicity == currentValue);
                }
            case CustomisationCard.CustomisationType.Style:
                {
                    return a_cards.Find(c =>
                    {
                        return (int)((CustomisationCard)c).Gender == m_currentValues.GetValue(CustomisationCard.CustomisationType.Gender) &&
                            ((CustomisationCard)c).GenderStyleIndex == currentValue;
                    });
                }
            case CustomisationCard.CustomisationType.Sigil:
            case CustomisationCard.CustomisationType.Colour:
                {
                    return a_cards.Find(c => ((CustomisationCard)c).CustomisationIndex == currentValue);
                }
            case CustomisationCard.CustomisationType.Warpaint:
                {
                    return a_cards.Find(c => ((CustomisationCard)c).GenderStyleIndex == currentValue);
                }
        }

        return null;
    }

    /// <summary>
    /// Releasing and re-acquiring at index 0 puts the card first, and the reposition applies the
    /// new order; a null card or container does nothing.
    /// </summary>
    public void SendCardToFront(Card a_card, CardContainer a_container)
    {
        if (a_card != null && a_container != null)
        {
            a_container.ReleaseCard(a_card);
            a_container.AcquireCard(a_card, 0);
            a_container.RepositionCards(0, 0);
        }
    }

    /// <summary>
    /// Throws for any type without a slot, such as the colour value types.
    /// </summary>
    public UICustomisationSlot GetSlot(CustomisationCard.CustomisationType a_type)
    {
        UICustomisationSlot slot = null;

        switch (a_type)
        {
            case CustomisationCard.CustomisationType.Gender:
                slot = m_genderSlot;
                break;
            case CustomisationCard.CustomisationType.Origin:
                slot = m_originSlot;
                break;
            case CustomisationCard.CustomisationType.Style:
                slot = m_styleSlot;
                break;
            case CustomisationCard.CustomisationType.Sigil:
                slot = m_sigilSlot;
                break;
            case CustomisationCard.CustomisationType.Colour:
                slot = m_colourSlot;
                break;
            case CustomisationCard.CustomisationType.Warpaint:
                slot = m_warpaintSlot;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return slot;
    }

    /// <summary>
    /// Yields the screen's card set once when it is assigned, and nothing otherwise.
    /// </summary>
    public IEnumerable<CardSet> GetCardSets()
    {
        if (m_customisationCardSet != null)
        {
            yield return m_customisationCardSet;
        }
    }

    /// <summary>
    /// Keeps style cards of the given gender whose index is within the style sets of the model's
    /// current gender set, whatever gender is passed in, and sorts them by style index. A null
    /// style set array yields an empty list.
    /// </summary>
    public List<Card> GetStyleCards(PlayerGender a_gender)
    {
        List<Card> cards = m_cardPool[CustomisationCard.CustomisationType.Style];

        // We want to filter these
        var styleSets = m_customModelDisplay.CurrentModel.CurrentGenderSet.StyleSets;
        int numStyleSets = styleSets == null ? 0 : styleSets.Length;

        List<Card> filtered = new List<Card>();
        for (int i = 0; i < cards.Count; i++)
        {
            CustomisationCard card = cards[i] as CustomisationCard;
            if (card.Gender == a_gender && card.GenderStyleIndex >= 0 && card.GenderStyleIndex < numStyleSets)
            {
                filtered.Add(card);
            }
        }

        filtered.Sort((a, b) => ((CustomisationCard)a).GenderStyleIndex.CompareTo(((CustomisationCard)b).GenderStyleIndex));
        return filtered;
    }

    /// <summary>
    /// Puts the style card matching the current gender and style at the front of the style slot.
    /// </summary>
    private void SortStyleCards()
    {
        Card top = FindTopCard(CustomisationCard.CustomisationType.Style, StyleSlot.Container.Cards);
        SendCardToFront(top, StyleSlot.Container);
    }

    private bool HasStyleCard(PlayerGender a_targetGender, int a_index)
    {
        List<Card> cards = GetStyleCards(a_targetGender);
        foreach (var card in cards)
        {
            CustomisationCard ccard = card as CustomisationCard;
            if (ccard != null && ccard.GenderStyleIndex == a_index)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Skips all work when the target already equals the current values, unless forced.
    /// </summary>
    public void UpdateCharacter(bool a_forceUpdate = false)
    {
        if (!TargetValues.IsEqualTo(m_currentValues) || a_forceUpdate)
        {
            // This handles fixing the target values based on the gender selection
            int newGender = m_targetValues.GetValue(CustomisationCard.CustomisationType.Gender);
            bool sortStyles = m_currentValues.GetValue(CustomisationCard.CustomisationType.Gender) != newGender;

            // Style only needs checking when the gender changes: a clamped style is used if a card
            // exists for it, and otherwise style falls back to 0; an unclamped style with no card
            // for the new gender also falls back to 0.
            if (sortStyles)
            {
                // No longer compatible with this gender, move on
                int currStyle = m_currentValues.GetValue(CustomisationCard.CustomisationType.Style);
                int styleSet = m_customModelDisplay.ClampStyle(currStyle, (PlayerGender)newGender);
                if (currStyle != styleSet)
                {
                    // Are we viable for the new gender
                    if (HasStyleCard((PlayerGender)newGender, styleSet))
                    {
                        TargetValues.SetValue(CustomisationCard.CustomisationType.Style, styleSet);
                    }
                    else
                    {
                        // Set to default if the card doesn't exist
                        TargetValues.SetValue(CustomisationCard.CustomisationType.Style, 0);
                    }
                }
                else if (!HasStyleCard((PlayerGender)newGender, currStyle))
                {
                    // Set to default if the card doesn't exist
                    TargetValues.SetValue(CustomisationCard.CustomisationType.Style, 0);
                }
            }

            // Apply the new values before updating the model - this will ensure colours are correct and we don't receive extra null
            m_customModelDisplay.UpdateModels(TargetValues);

            // At this point, store the target values as the current values, since we've approved them
            m_currentValues.Apply(TargetValues);

            // SortStyleCards runs after Apply because FindTopCard reads the current values, which
            // only now hold the new gender and style.
            if (sortStyles)
            {
                SortStyleCards();
            }
        }
    }

    /// <summary>
    /// Shows or hides every light in the manager's character light list.
    /// </summary>
    public void ShowCharacter(bool show)
    {
        var lights = CustomisationManager.Instance.CharacterLights;
        foreach (var l in lights)
        {
            if (show)
            {
                l.Show(0f);
            }
            else
            {
                l.Hide();
            }
        }
    }
}
