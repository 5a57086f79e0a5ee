/*
 * Draws one or more cards from card containers into blackboard variables and then ends with
 * success. OnExecute clears the per-run lists and counts distinct monster kinds, for monster draws
 * in Conditions mode only. DrawCards then calls GetNextDrawCardInfo until the count is reached,
 * nothing more is found, or player health drops to zero. Each call builds a card check (prefab id
 * match or DeckDrawCondition) and a container list from the card category, asks
 * CardContainer.GetCard for each container in order, and in Prefab mode may create a fresh card.
 * Each drawn card goes into m_usedCards and the blackboard; the blackboard list also excludes
 * later duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ParadoxNotion.Design;
using NodeCanvas.Framework;

/// <summary>
/// Retrieve a Card (or set of Cards) from a deck and stores them in the blackboard. Option to not replace the drawn card, and also to perform a condition check on the card and
/// keep drawing until a valid card is found or there are no more cards left.
/// </summary>
[Name("Get Card(s) (LEGACY)")]
[Category("Card")]
public class DrawCardGenericTask : ActionTask, IKeywordOwner, ITaskAssignable<ConditionTask>, ITaskHolder, ICardHolder
{
    #region Variables

    /// <summary>
    /// Prefab links used in Prefab mode; info, Keywords, GetCards and Validate also read them.
    /// </summary>
    [SerializeField, HideInInspector]
    public CardLink[] m_cardPrefabs;

    [SerializeField, HideInInspector]
    public CardType m_cardType;

    /// <summary>
    /// In Prefab mode, picks a random remaining prefab instead of the first one.
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_random;

    [SerializeField, HideInInspector]
    public BBParameter<CARD_CATEGORY> m_cardCategory = CARD_CATEGORY.Default;

    /// <summary>
    /// In the Default category, the discard container is searched only when UseFallback is false;
    /// it also widens the pool counted for monster uniqueness.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_includeDiscard;

    [SerializeField, HideInInspector]
    public BBParameter<bool> m_includeFallback;

    [SerializeField, HideInInspector]
    public bool m_drawUnique;

    [SerializeField, HideInInspector]
    public BBParameter<CONDITION_TYPE> m_conditionType = CONDITION_TYPE.Conditions;

    [SerializeField, HideInInspector]
    public BBParameter<CardContainer> m_container = new BBParameter<CardContainer>(); // Look for this specific CardContainer 

    /// <summary>
    /// Cards to draw per execution; any negative value means keep drawing until nothing is found,
    /// and it also turns UseFallback off.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<int> m_num = 1;

    [SerializeField, HideInInspector]
    public bool m_useFallbacks = true;

    [SerializeField, HideInInspector]
    public BBParameter<CardLink> m_bbCard = new BBParameter<CardLink>();

    /// <summary>
    /// Each drawn card is appended here, but only if the list already exists. Both draw checks also
    /// reject any card already in it.
    /// </summary>
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_bbCards = new BBParameter<List<CardLink>>();

    [SerializeField, HideInInspector]
    public ConditionTask m_condition;

    /// <summary>
    /// When true, each prefab is picked at most once per execution, and drawing stops once all have
    /// been used.
    /// </summary>
    [SerializeField, HideInInspector]
    public bool m_prefabsExhaustive = true;

    /// <summary>
    /// Cards drawn in the current execution; its count is compared with m_num to stop drawing. Both
    /// checks exclude these cards.
    /// </summary>
    protected List<Card> m_usedCards = new List<Card>();
    /// <summary>
    /// Excluded by both draw checks; cleared at the start of every execution.
    /// </summary>
    protected List<Card> m_ignoreCards = new List<Card>();

    /// <summary>
    /// Number of distinct monster kinds available, lowered by one per draw attempt. While it is
    /// above zero, DeckDrawCondition rejects monsters of a kind already in m_bbCards. Example: 3
    /// kinds found, so the first three attempts enforce distinct kinds and later ones allow
    /// repeats.
    /// </summary>
    private int m_uniqueMonsterDeckCount = 0;
    /// <summary>
    /// Prefabs picked so far in this execution; removed from the candidates when
    /// m_prefabsExhaustive is set.
    /// </summary>
    private List<Card> m_usedPrefabs = new List<Card>();

    private bool m_reentrant = false;

    #endregion // Variables

    #region Initialization Methods

    /// <summary>
    /// Prefab mode matches cards by card data id against the listed prefabs. Conditions mode uses
    /// m_cardType and the optional condition task.
    /// </summary>
    public enum CONDITION_TYPE
    {
        Prefab = 1,
        Conditions = 2
    }

    /// <summary>
    /// Selects which containers GetNextDrawCardInfo searches.
    /// </summary>
    public enum CARD_CATEGORY
    {
        Default = 1,
        Discard = 2,
        Inventory = 3,
        Specific = 4
    }

    #endregion // Initialization Methods

    #region Properties
    
    //For the conditions task holder
    public Task task
    {
        get { return m_condition; }
        // The cast throws InvalidCastException if the assigned task is not a ConditionTask.
        set { m_condition = (ConditionTask)value; }
    }

    public IEnumerable<Task> Tasks
    {
        // Always yields exactly one element, which may be null.
        get { yield return m_condition; }
    }

    public BBParameter<CARD_CATEGORY> CardCategory
    {
        get { return m_cardCategory; }
    }

    public BBParameter<CONDITION_TYPE> ConditionType
    {
        get { return m_conditionType; }
    }

    // Checks whether we should draw cards that don't match the conditions as well.
    private bool UseFallback
    {
        // Example: m_useFallbacks true but m_num -1 gives false, so a draw-all never uses
        // fallbacks.
        get { return (m_useFallbacks || m_includeFallback.value) && m_num >= 0; }
    }

    #endregion // Properties

    #region Type-Specifics

    public override IEnumerable<string> IconNames
    {
        get
        {
            yield return "task_getcard";
        }
    }

    protected virtual string Title
    {
        get
        {
            if (m_num < 0)
            {
                return "Get All Cards";
            }

            string output = "Get " + m_num;

            if (m_conditionType.value == CONDITION_TYPE.Conditions)
            {
                output += " <b>" + m_cardType + "</b>";
            }
            // Only counts above 1 get the plural, so 0 reads "Get 0 card".
            output += " card" + (m_num > 1 ? "s" : "");

            return output;
        }
    }

    protected override string info
    {
        get
        {
            string replaceString = Title;

            // Joins prefab names with "or" and marks unresolved links as errors. With no prefabs,
            // it shows the condition summary instead.
            if (m_cardPrefabs != null && m_cardPrefabs.Length > 0)
            {
                for (int i = 0; i < m_cardPrefabs.Length; i++)
                {
                    Card card = m_cardPrefabs[i]?.Resolve();
                    if (card != null)
                    {
                        replaceString += "\n" + "<i>" + card.gameObject.name + "</i>";
                    }
                    else
                    {
                        replaceString += "\n" + "<i>!!!NULL!!! ERROR!</i>";
                    }
                    if (i < m_cardPrefabs.Length - 1)
                    {
                        replaceString += " or";
                    }
                }
            }
            else if (m_condition != null)
            {
                replaceString += "\n" + "<i>" + m_condition.summaryInfo + "</i>";
            }

            replaceString += "\n" + "Stored in: ";

            if (m_bbCard != null && !m_bbCard.isNone && m_bbCard.useBlackboard)
            {
                replaceString += m_bbCard.ToString();
            }

            // The list target is shown only when its list value already exists.
            if (m_bbCards != null && m_bbCards.value != null && !m_bbCards.isNone)
            {
                replaceString += m_bbCards.ToString();
            }

            return replaceString;
        }
    }

    #endregion // Type-Specifics

    #region Task Execution

    /// <summary>
    /// Order matters: the lists are cleared before the unique count is computed, because
    /// DeckDrawCondition reads them while building the pool. The count must also be set before the
    /// first draw.
    /// </summary>
    protected sealed override void OnExecute()
    {
        base.OnExecute();

        m_usedCards.Clear();
        m_ignoreCards.Clear();

        m_usedPrefabs.Clear();

        PopulateUniqueMonsterDeckCount();

        DrawCards();
    }

    private void PopulateUniqueMonsterDeckCount()
    {
        // Zero keeps the uniqueness filter in DeckDrawCondition off for every other mode.
        m_uniqueMonsterDeckCount = 0;

        // See if we even need to bother with checking for unique monster cards
        if (m_conditionType.value != CONDITION_TYPE.Conditions || m_cardType != CardType.Monster)
        {
            return;
        }

        // Set the value arbitrarily high so that it is the largest value possible in case the 
        // associated conditions don't find any valid cards
        m_uniqueMonsterDeckCount = 999;

        // DeckDrawCondition runs here while the count is still 999. Monsters matching a kind
        // already in m_bbCards are therefore left out of the pool.
        List<Card> cardPool = new List<Card>();

        // Get potential cards from the draw decks
        cardPool.AddRange(DeckManager.Instance.GetDefaultContainer(m_cardType).Cards.Where(c => DeckDrawCondition(c)));

        // The discard is counted when either option is set, though the draw itself only searches
        // it when fallbacks are off.
        if(m_includeDiscard.value || UseFallback)
        {
            cardPool.AddRange(DeckManager.Instance.GetDefaultContainer(m_cardType).RefillContainer.Cards.Where(c => DeckDrawCondition(c)));
        }

        Challenge challenge = Challenge.Instance;
        if (challenge != null && UseFallback)
        {
            // Get potential cards from the fallback cardsets
            List<CardSet> fallBackCardSets = new List<CardSet>();

            // Check if the current challenge has it's own valid list
            foreach (CardSet cardSet in challenge.FallbackCardSets)
            {
                fallBackCardSets.Add(cardSet);
            }

            if (fallBackCardSets.Count == 0)
            {
                fallBackCardSets.Add(ChallengeManager.Instance.DefaultFallbackCardSet);
            }

            for (int i = 0; i < fallBackCardSets.Count; i++)
            {
                CardSet cardSet = fallBackCardSets[i];
                for (int j = 0; j < cardSet.Cards.Count; j++)
                {
                    Card card = cardSet.Cards[j];

                    // Prevent hidden cards from being pulled (Dilemma cards...)
                    if(card.CardData.Hidden)
                    {
                        continue;
                    }

                    if(DeckDrawCondition(card))
                    {
                        cardPool.Add(card);
                    }
                }
            }
        }

        // Finally, filter based on unique monster card result
        List<MonsterCard> uniquePoolCards = new List<MonsterCard>();

        // Pairwise dedupe: two monsters with the same creature type, AI class and category count
        // once. Non-monster cards are skipped.
        for(int i = 0; i < cardPool.Count; i++)
        {
            bool unique = true;

            MonsterCard monster = cardPool[i] as MonsterCard;
            
            if(monster == null)
            {
                continue;
            }

            for (int j = 0; j < uniquePoolCards.Count; j++)
            {
                if (CompareMonsterUniqueness(uniquePoolCards[j], monster) == true)
                {
                    unique = false;
                    break;
                }
            }

            if(unique == true)
            {
                uniquePoolCards.Add(monster);
            }
        }

        m_uniqueMonsterDeckCount = uniquePoolCards.Count;
    }

    private void DrawCards()
    {
        // A null first result means nothing is drawn, but the action still ends with success.
        DrawCardInfo drawCardInfo = GetNextDrawCardInfo();

        if (drawCardInfo != null)
        {
            // Both branches keep calling GetNextDrawCardInfo; the set branch also collects the
            // cards into a local list. Player health at zero or below stops either loop.
            if (DrawAsSet(drawCardInfo))
            {
                // Update the match card set with the rest of the cards
                List<Card> matchCardSet = new List<Card>();
                while (drawCardInfo != null && Player.Instance.Health.Get() > 0.0f)
                {
                    matchCardSet.Add(drawCardInfo.Card);
                    drawCardInfo = GetNextDrawCardInfo();
                }
            }
            else
            {
                // Draw the rest as independent cards
                while (drawCardInfo != null && Player.Instance.Health.Get() > 0.0f)
                {
                    drawCardInfo = GetNextDrawCardInfo();
                }
            }
        }

        EndAction(true);
    }

    private DrawCardInfo GetNextDrawCardInfo()
    {
        // break condition
        if (m_usedCards.Count >= m_num && m_num >= 0)
        {
            return null;
        }

        // Variables
        Card cardPrefab = null;
        Func<Card, bool> cardCheck;
        CardType cardType;

        // Get card type
        switch (m_conditionType.value)
        {
            case CONDITION_TYPE.Prefab:
                List<Card> candidatePrefabPool = new List<Card>();
                // Duplicate links stay duplicated. List.Remove drops one occurrence per used
                // entry, so a prefab listed twice can be picked twice.
                candidatePrefabPool.AddRange(m_cardPrefabs.Resolve<CardLink, Card>());

                if (m_prefabsExhaustive)
                {
                    for(int i = 0; i < m_usedPrefabs.Count; ++i)
                    {
                        candidatePrefabPool.Remove(m_usedPrefabs[i]);
                    }
                }

                // Reached when every prefab has been used in exhaustive mode; this ends the draw.
                if(candidatePrefabPool.Count == 0)
                {
                    return null;
                }

                // Random.Range with ints excludes the upper bound, so every index is reachable.
                cardPrefab = m_random ? candidatePrefabPool[UnityEngine.Random.Range(0, candidatePrefabPool.Count)] : candidatePrefabPool[0];

                m_usedPrefabs.Add(cardPrefab);

                cardType = cardPrefab.CardType;
                // The closure captures cardPrefab, so any instance sharing its card data id
                // qualifies. It does not apply m_cardType or m_condition.
                cardCheck = (Card c) =>
                {
                    // Card data from card prefab needs to be valid and match the card prefab card data
                    bool drawCondition = c.CardData.Id == cardPrefab.CardData.Id && !m_usedCards.ContainsRef(c) && !m_ignoreCards.ContainsRef(c) && DrawUniqueCondition(c);

                    return drawCondition;
                };
                break;

            case CONDITION_TYPE.Conditions:
            default:

                cardType = m_cardType;
                cardCheck = DeckDrawCondition;

                break;
        }

        // Card Container checks
        bool overrideInventoryPriority = false;
        List<CardContainer> cardContainers = new List<CardContainer>();
        // There is no default case. Any other value leaves the list empty, so nothing is found and
        // the safeguard below is skipped.
        switch (m_cardCategory.value)
        {
            case CARD_CATEGORY.Default:
                // Default action - check the default deck first
                cardContainers.Add(DeckManager.Instance.GetDefaultContainer(cardType));

                // We also may want to include the discard and add that here.
                if (m_includeDiscard.value && !UseFallback)
                {
                    // Added only when fallbacks are off.
                    cardContainers.Add(DeckManager.Instance.GetDefaultContainer(cardType).RefillContainer);
                }

                break;

            case CARD_CATEGORY.Discard:
                // Only check the discard for this specific task
                cardContainers.Add(DeckManager.Instance.GetDefaultContainer(cardType).RefillContainer);

                break;

            case CARD_CATEGORY.Inventory:
                cardContainers.Add(DeckManager.Instance.InventoryContainer);
                cardContainers.Add(DeckManager.Instance.ReserveDeck);

                // Passed on to CardContainer.GetCard.
                overrideInventoryPriority = true;
                break;

            case CARD_CATEGORY.Specific:

                // Use the map layout slot container to check if it's the visiting card deck
                if(m_container.value is MapLayoutSlot)
                {
                    overrideInventoryPriority = true;
                }

                cardContainers.Add(m_container.value);
                break;
        }

        DrawCardInfo drawCardInfo = null;

        // Loop through all card containers until we get a valid card.
        for (int i = 0; i < cardContainers.Count; ++i)
        {
            // Containers are tried in list order, and the first non-null result wins.
            drawCardInfo = CardContainer.GetCard(cardContainers[i], cardCheck, UseFallback, UseFallback, overrideInventoryPriority);

            if(drawCardInfo != null)
            {
                break;
            }
        }

        // Safeguard against not finding the correct card and being stuck in a loop. At that moment we create a new card from the prefab.
        // Only for prefabs and does not support inventory.
        if(drawCardInfo == null && m_cardCategory.value != CARD_CATEGORY.Inventory && cardContainers.Count > 0 && m_conditionType.value == CONDITION_TYPE.Prefab && cardPrefab != null && (m_num >= 0 || m_prefabsExhaustive))
        {
            // Use the first card container as the origin and destination.
            CardContainer cardContainer = cardContainers[0];

            // Instantiate the card
            Card generatedCard = Card.Create(cardPrefab, cardContainer, true);
            // Marks the card as created on demand rather than drawn from a deck.
            generatedCard.CardData.InstantiatedOnDemand = true;

            // Check if this is started from an encounter and inherit the encounter mark.
            CardMark cardMark = CardMark.GetInheritedMark(ownerSystem);

            // Only encounter cards take the mark inherited from the owning graph.
            if(cardMark != null && generatedCard is EncounterCard)
            {
                generatedCard.SetMark(cardMark);
            }

            drawCardInfo = new DrawCardInfo(generatedCard, cardContainer, cardContainer);
        }

        if (drawCardInfo != null)
        {
            m_usedCards.Add(drawCardInfo.Card);

            if (m_bbCard != null)
            {
                // Overwritten on every draw, so it ends up holding the last card drawn.
                m_bbCard.value = new CardLink(drawCardInfo.Card);
            }

            if (m_bbCards != null && m_bbCards.value != null)
            {
                m_bbCards.value.Add(new CardLink(drawCardInfo.Card));
            }
        }

        // Decrement the unique card count to decrement the number of cards until another card can then be marked as unique via the inspector settings
        m_uniqueMonsterDeckCount--;

        return drawCardInfo;
    }

    /// <summary>
    /// Cheap rejections come first; the condition task is evaluated last, with the card as its
    /// agent.
    /// </summary>
    private bool DeckDrawCondition(Card c)
    {
        // Card type check
        if (c.CardType != m_cardType)
        {
            return false;
        }

        // Cards we've used already check
        if (m_usedCards.ContainsRef(c))
        {
            return false;
        }

        // Cards we want to ignore
        if (m_ignoreCards.ContainsRef(c))
        {
            return false;
        }

        // Check default cards
        if (c.CardData.Default == true)
        {
            return false;
        }

        // Check unique monster cards (if turned on)
        if (m_conditionType.value == CONDITION_TYPE.Conditions && m_cardType == CardType.Monster)
        {
            MonsterCard monsterCardi = c as MonsterCard;

            // Compares against everything in m_bbCards. The list is not cleared on execution, so
            // cards stored earlier also count.
            if (m_uniqueMonsterDeckCount > 0 && monsterCardi != null && m_bbCards != null && m_bbCards.value != null && !m_bbCards.isNone)
            {
                List<CardLink> cardSet = m_bbCards.value;

                for (int i = 0; i < cardSet.Count; ++i)
                {
                    CardLink cardLink = cardSet[i];

                    // A link that resolves to a non-monster becomes null, and
                    // CompareMonsterUniqueness returns false for it.
                    if(cardLink != null && CompareMonsterUniqueness(monsterCardi, cardLink.Resolve() as MonsterCard))
                    {
                        return false;
                    }
                }
            }
        }

        // check card uniqueness on a card set
        if(DrawUniqueCondition(c) == false)
        {
            return false;
        }

        // Give the chance to do a specific condition check as well
        if (m_condition != null)
        {
            if (!m_condition.CheckCondition(Agent.Make(c), blackboard, nestedBlackboards))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Compares by reference against the resolved list entries. With no list, every card passes.
    /// </summary>
    private bool DrawUniqueCondition(Card c)
    {
        // check card uniqueness on a card set
        if (m_bbCards != null && m_bbCards.value != null && !m_bbCards.isNone)
        {
            List<CardLink> cardSet = m_bbCards.value;
            for (int i = 0; i < cardSet.Count; ++i)
            {
                if (cardSet[i].Resolve() == c)
                {
                    return false;
                }
            }
        }

        return true;
    }
    
    /// <summary>
    /// Two monsters are the same kind only if creature type, AI class and monster category all
    /// match. A null on either side counts as different.
    /// </summary>
    private bool CompareMonsterUniqueness(MonsterCard first, MonsterCard second)
    {
        if (first == null || second == null)
        {
            return false;
        }

        if (second.PrimaryAIRef.CreatureRef.CreatureType != first.PrimaryAIRef.CreatureRef.CreatureType)
        {
            return false;
        }

        if (second.PrimaryAIRef.Class != first.PrimaryAIRef.Class)
        {
            return false;
        }

        if (second.MonsterCategory != first.MonsterCategory)
        {
            return false;
        }

        return true;
    }

    protected virtual bool DrawAsSet(DrawCardInfo a_firstDrawCardInfo)
    {
        // Treated as a set only when the first drawn card is a monster and the count is nonzero.
        return m_num != 0 && a_firstDrawCardInfo != null && a_firstDrawCardInfo.Card != null && a_firstDrawCardInfo.Card is MonsterCard;
    }

    #endregion // Task Execution

    #region Ancestor Methods

    /// <summary>
    /// Checks only Prefab mode and reports the first unresolved prefab by its index. Otherwise it
    /// returns the base result.
    /// </summary>
    public override string Validate()
    {
        string val = base.Validate();
        if (m_conditionType.value == CONDITION_TYPE.Prefab)
        {
            if(m_cardPrefabs == null)
            {
                if (node == null)
                {
                    // Without a node, a null prefab array is not reported.
                    return val;
                }

                return (node == null ? "" : "Node " + node.ID) + ": '" + name + "' -> m_cardPrefabs is null!'";
            }

            for (int i = 0; i < m_cardPrefabs.Length; i++)
            {
                Card c = m_cardPrefabs[i]?.Resolve();
                if (c == null)
                {
                    return (node == null ? "" : "Node " + node.ID) + ": '" + name + "' -> m_cardPrefabs[" + i + "] is null!" + "'";
                }
            }
        }

        return val;
    }

    #endregion // Ancestor Methods

    #region Interface Methods

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            // Prefab mode gathers keywords from each resolved prefab. Conditions mode reads them
            // only from items of a ConditionList that implement IKeywordOwner, so a single
            // non-list condition yields none.
            switch (m_conditionType.value)
            {
                case CONDITION_TYPE.Prefab:
                    if (m_cardPrefabs != null)
                    {
                        for (int i = 0; i < m_cardPrefabs.Length; i++)
                        {
                            Card card = m_cardPrefabs[i]?.Resolve();
                            if (card != null)
                            {
                                IKeywordOwner owner = card;

                                foreach (var keyword in owner.Keywords)
                                {
                                    yield return keyword;
                                }
                            }
                        }
                    }
                    break;

                case CONDITION_TYPE.Conditions:
                    if (m_condition != null)
                    {
                        var conditions = m_condition as ConditionList;
                        if (conditions != null)
                        {
                            foreach (var condition in conditions.conditions)
                            {
                                IKeywordOwner owner = condition as IKeywordOwner;
                                if (owner != null)
                                {
                                    foreach (var keyword in owner.Keywords)
                                    {
                                        yield return keyword;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }

    public IEnumerable<Card> GetCards()
    {
        // Yields the resolved prefabs in every mode and skips unresolved links.
        if (m_cardPrefabs != null)
        {
            for (int i = 0; i < m_cardPrefabs.Length; i++)
            {
                Card card = m_cardPrefabs[i]?.Resolve();
                if (card != null)
                {
                    yield return card;
                }
            }
        }
    }

    #endregion // Interface Methods
}
