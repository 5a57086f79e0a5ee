/*
 * Runs a chance-card minigame as a NodeCanvas task. It builds a hand from blackboard card links
 * and counted chance-type descriptors, shows the hand face up, flips it face down and shuffles it
 * with an animation, then lets the player or a Twitch vote pick a card. Setup runs as a chain of
 * callbacks: CreateCards gives the cards to the shared CardChoice, two chance-setup events fire in
 * turn, and then HideAndShuffle starts. A click goes through the chance-selected event, reveals
 * all cards, deals the chosen one to a container, discards or repositions the rest, writes results
 * to blackboard outputs, and fires two completion events before EndAction. The static RunningTask
 * refers to this task from Setup until OnStop or a game static reset.
 */
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Fentera.Data;
using Fentera;

[System.Serializable]
[Name("Chance Cards")]
[Category("Chance Cards")]
public class ChanceCardTask : ObservableTask, IMinigameTask, ICardHolder, IKeywordOwner
{
    /// <summary>
    /// When true, the cards linked in m_bbCards are resolved and added to the hand ahead of any
    /// chance cards built from the descriptors.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public bool m_useBBCards = false;

    /// <summary>
    /// Shuffles the combined list once before it is shown; this is separate from the animated
    /// shuffle that runs after the cards are hidden.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public bool m_shuffleAtStart = false;

    /// <summary>
    /// Selects which shuffle settings the dungeon supplies to ChanceShuffle; the info label also
    /// shows it.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public ChanceDifficulty m_difficulty;
    
    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_bbCards = new BBParameter<List<CardLink>>();

    /// <summary>
    /// Only applies with m_useBBCards: once a card is chosen, the m_bbCards list is emptied so the
    /// same links are not offered again.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public bool m_clearList = true;
    
    /// <summary>
    /// Receives the ChanceType only when the chosen card is a ChanceCard; otherwise it is left
    /// unchanged.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<ChanceType> m_chanceVar = new BBParameter<ChanceType>();

    /// <summary>
    /// Each descriptor adds Count copies of one chance type. For example, Success with Count 2 and
    /// Failure with Count 1 give three chance cards, shown in info as S|S|F.
    /// </summary>
    [SerializeField]
    [HideInInspector][IncludeParseVariables]
    public List<ChanceTypeDescriptor> m_chanceTypeDescriptors = new List<ChanceTypeDescriptor>();

    /// <summary>
    /// Added to the dungeon's shuffle count together with the dungeon's own offset, and the total
    /// is clamped to at least 1 in ChanceShuffle.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_difficultyShuffleCountOffset = 0;

    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_difficultyShuffleSpeedOffset = 0;

    /// <summary>
    /// Receives a link to the chosen card only when that card is not a ChanceCard.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_bbCardsChosen = new BBParameter<List<CardLink>>();

    /// <summary>
    /// Destination for the chosen card. When it holds no value, the chosen card goes to the
    /// DeckManager display container.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<CardContainer> m_container = new BBParameter<CardContainer>();

    /// <summary>
    /// Receives every m_bbCards link whose resolved card is not the chosen one. It is appended to
    /// and never cleared here.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_bbCardsRemaining = new BBParameter<List<CardLink>>();

    /// <summary>
    /// When true, the unchosen cards are discarded before completion continues. When false, they
    /// stay and are repositioned.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_discardRemainingOnComplete = new BBParameter<bool>(true);

    /// <summary>
    /// Cleared in Setup, then filled with links to the ChanceCards the choice container still lists
    /// after the pick.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_remainingChanceCards = new BBParameter<List<CardLink>>();

    /// <summary>
    /// Holds links matching m_duplicatedCards so graph logic can see them; it is cleared in Setup.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_duplicatedCardsTarget = new BBParameter<List<CardLink>>();

    /// <summary>
    /// Set in Setup and cleared in OnStop or on a static reset. A second task setting up while this
    /// one runs would replace the reference.
    /// </summary>
    private static ChanceCardTask m_runningTask = null;

    public static ChanceCardTask RunningTask => m_runningTask;
    
    public ChanceDifficulty Difficulty => m_difficulty;
    
    /// <summary>
    /// Index of the chosen card within its container, captured when it is clicked.
    /// </summary>
    private int m_chanceCardIndex;
    public int ChanceCardIndex => m_chanceCardIndex;

    /// <summary>
    /// Cards added through AddCards with a_duplicateCards. Clicking one of these redirects the pick
    /// to a non-duplicate card with the same data Id.
    /// </summary>
    private List<Card> m_duplicatedCards = new List<Card>();
    private CardChoice m_cardChoice = null;

    private Card m_result;
    public Card Result => m_result;

    public delegate void ChanceDelegate(ChanceCardTask a_task);
    public static ChanceDelegate OnCompleted;

    /// <summary>
    /// Counts hide-and-shuffle passes. A click captures the value, and the delayed SelectCard only
    /// continues if no newer shuffle has started since.
    /// </summary>
    private int m_shuffleIndex = 0;
    /// <summary>
    /// Set by HideAndShuffle and reset when a face-down card is picked, so other code can tell
    /// whether a shuffle has run since the last pick.
    /// </summary>
    private bool m_reShuffleConsumed;
    public bool ReShuffleConsumed => m_reShuffleConsumed;
    
    
    public override ICameraProperties Camera => CardCamera.Instance.MapCamera;

    protected override Menu Menu => null;

    [System.Serializable]
    public class ChanceTypeDescriptor
    {
        public ChanceType ChanceType;
        public BBParameter<int> Count;
    }

    /// <summary>
    /// Builds the editor label for the node. Descriptors expand to one code per card, separated by
    /// '|'. For example, HugeSuccess with Count 1 and Failure with Count 2 give "HS|F|F".
    /// </summary>
    protected override string info
    {
        get
        {
            string str = "Chance Cards";

            if (m_useBBCards)
            {
                if (m_bbCards != null && m_bbCards.value != null)
                {
                    str += $"\nfrom <{m_bbCards.name}>";
                }
                else
                {
                    str += $"\nfrom <NONE>";
                }
            }

            if (m_chanceTypeDescriptors.Count > 0)
            {
                str += $"\n";
                foreach (var typeDescriptor in m_chanceTypeDescriptors)
                {
                    for (int i = 0; i < typeDescriptor.Count.value; ++i)
                    {
                        switch (typeDescriptor.ChanceType)
                        {
                            case ChanceType.Success:
                                str += "S";
                                break;
                            case ChanceType.HugeSuccess:
                                str += "HS";
                                break;
                            case ChanceType.Failure:
                                str += "F";
                                break;
                            case ChanceType.HugeFailure:
                                str += "HF";
                                break;
                        }
                        str += "|";
                    }
                }
                // Removes the trailing separator that the loop leaves after the last card.
                str = str.TrimEnd('|');
            }else if (!m_useBBCards)
            {
                // Shown only when neither blackboard cards nor descriptors would supply a card.
                str += $"\nEMPTY";
            }

            if (m_shuffleAtStart)
            {
                str += " (shuffled)";
            }

            if (m_chanceVar != null)
            {
                str += $"\nresult into <{m_chanceVar.name}>";
            }
            else
            {
                str += $"\nresult into <NONE>";
            }

            if (m_useBBCards)
            {
                if (m_bbCardsChosen != null && m_bbCardsChosen.value != null)
                {
                    str += $"\nor into <{m_bbCardsChosen.name}>";
                }
                
                if (m_bbCardsRemaining != null && m_bbCardsRemaining.value != null)
                {
                    str += $"\nremaining into <{m_bbCardsRemaining.name}>";
                }
            }

            // The label reflects whether a destination container variable is set;
            // RemoveChanceCards falls back to the display container when it holds no value.
            if (m_container.isNone)
            {
                str += $"\nchosen card to chance container";
            }
            else
            {
                str += $"\nchosen card to container <{m_container.name}>";
            }

            str += $"\n({m_difficulty} Difficulty)";

            if (m_difficultyShuffleCountOffset.value != 0)
            {
                str += $"\nOffset shuffle count: {m_difficultyShuffleCountOffset.value}";
            }

            if (m_difficultyShuffleSpeedOffset.value != 0)
            {
                str += $"\nOffset shuffle speed: {m_difficultyShuffleSpeedOffset.value}";
            }

            return str;
        }
    }

    /// <summary>
    /// Subscribed to Game.OnStaticReset in Setup and unsubscribed in OnStop, so the static
    /// reference is dropped on a reset even if OnStop never runs.
    /// </summary>
    private static void StaticReset()
    {
        m_runningTask = null;
    }

    protected override void OnStop()
    {
        m_runningTask = null;
        Game.OnStaticReset -= StaticReset;
        base.OnStop();
    }

    /// <summary>
    /// Clears this task's outputs and state, runs the base setup, then hands control to CreateCards
    /// with Setup1 as its callback. From there the rest of setup continues through callbacks rather
    /// than in this coroutine.
    /// </summary>
    protected override IEnumerator  Setup()
    {
        m_runningTask = this;
        Game.OnStaticReset += StaticReset;
        // The lighting preset added here is removed again in CompleteComplete.
        LightingManager.Instance.Add(LightingManager.Instance.Preset_CaravanOff.LightSettings);

        //If we have been provided an output list we must clear it
        if (m_remainingChanceCards.value != null)
        {
            m_remainingChanceCards.value.Clear();
        }

        if (m_duplicatedCardsTarget.value != null)
        {
            m_duplicatedCardsTarget.value.Clear();
        }
        // Resetting the duplicate list prevents cards from an earlier run from redirecting clicks.
        m_duplicatedCards.Clear();
            
        // Every later step works on this shared choice UI and its container, so it must be cached
        // before CreateCards runs.
        m_cardChoice = UI3D.Instance.CardChoice;
        
        // Resetting the index makes the next DoHideAndShuffle count as the first shuffle, which
        // plays the start voice line and uses the longer pause.
        m_shuffleIndex = 0;
        yield return StartCoroutine(base.Setup());
        CreateCards(Setup1);
    }

    /// <summary>
    /// Each event's callback starts the next step, so CardEventChanceSetup completes before
    /// SimpleEventChanceSetup, and only then are the cards hidden and shuffled.
    /// </summary>
    private void Setup1()
    {
        EventManager.Trigger<CardEventChanceSetup>(c =>
        {
            Setup2();
        });
    }
    
    private void Setup2()
    {
        EventManager.Trigger<SimpleEventChanceSetup>(c =>
        {
            SetupComplete();
        });
    }

    private void SetupComplete()
    {
        TriggerEffect("chance_cards_show");
        HideAndShuffle();
    }
    
    //List of cards... make them here
    private void CreateCards(System.Action a_callback)
    {
        // Selection stays blocked while the cards are built and the setup events run; SelectGroup
        // unlocks the group after the shuffle.
        UISelection.BlockSelection(m_cardChoice.Container.SelectableGroup);
        List<Card> cards = new List<Card>();

        if (m_useBBCards)
        {
            // Blackboard cards are added first, so with m_shuffleAtStart off they sit before the
            // descriptor cards.
            cards.AddRange(m_bbCards.value.Resolve());
        }

        foreach (var descriptor in m_chanceTypeDescriptors)
        {
            for (int i = 0; i < descriptor.Count.value; ++i)
            {
                cards.Add(CreateChanceCard(descriptor.ChanceType));
            }
        }
        
        if (m_shuffleAtStart)
        {
            cards.Shuffle();
        }
        
        AddCards(cards, a_callback, false);
    }

    /// <summary>
    /// Passes cards to the CardChoice, with OnChanceCardClicked as the click handler for every
    /// card. When a_duplicateCards is true, the cards are first recorded as duplicates, both
    /// locally and as links in m_duplicatedCardsTarget.
    /// </summary>
    public void AddCards(List<Card> a_cards, System.Action a_callback, bool a_duplicateCards)
    {
        if (a_duplicateCards)
        {
            m_duplicatedCards.AddRange(a_cards);
            if (m_duplicatedCardsTarget.value != null)
            {
                for (int i = 0; i < a_cards.Count; ++i)
                {
                    var l = new CardLink(a_cards[i]);
                    m_duplicatedCardsTarget.value.Add(l);
                }
            }
        }

        var data = new CardChoice.ChoiceData
        {
            cards = a_cards,
            continueAction = OnChanceCardClicked,
            continueText = UIStrings.Instance.Select,
            gambit = true
        };

        m_cardChoice.SetupChoice(data, a_callback);
    }

    public void HideAndShuffle()
    {
        // Marked before the coroutine starts, so ReShuffleConsumed reads true for the whole
        // hide-and-shuffle pass.
        m_reShuffleConsumed = true;
        StartCoroutine(DoHideAndShuffle());
    }

    private IEnumerator DoHideAndShuffle()
    {
        // The post-increment means only the call that sees 0 counts as the first shuffle; it also
        // raises the index that pending selections compare against.
        bool firstShuffle = m_shuffleIndex++ == 0;
        if (firstShuffle)
        {
            Voice.Instance.PostTrigger(Voice.Trigger.ChanceStart);
        }
        // Passing no card flips everything face up without selecting anything, so the hand is
        // shown before it is hidden.
        yield return StartCoroutine(RevealChances());

        //Wait a small amount of time to allow people to see them hovering over a specific card
        yield return new WaitForSeconds(firstShuffle ? 1f : 0.2f);
        
        //Because we have just unlocked the picture state we must flip our cards over now
        HideChoiceCards();
        TriggerEffect("chance_cards_hide");
        // Waits for the flip transitions so the shuffle animation starts from settled card
        // positions.
        yield return StartCoroutine(m_cardChoice.Container.WaitForCardTransitions());

        //Trigger our shuffle here - position of hand does not currently effect position of cards
        yield return StartCoroutine(ChanceShuffle(m_difficulty));

        //We can allow folks to choose a card
        var twitch = TwitchManager.Instance;
        // The vote starts only after the shuffle, so viewers vote on the final order of the cards.
        if (twitch != null && twitch.IsConnected && twitch.CanVoteOnChance)
        {
            twitch.StartChanceVote(m_cardChoice.Container.Cards);
        }

        SelectGroup();
    }

    /// <summary>
    /// Unlocks the group, selects the given selectable or the group default, and locks the group
    /// again only if that selection succeeds. History is turned off meanwhile so a remembered
    /// earlier selection is not used, then the previous setting is restored.
    /// </summary>
    private void SelectGroup(UISelectable a_selectable = null)
    {
        UISelectableGroup group = m_cardChoice.Container.SelectableGroup;
        bool useHistory = group.UseHistory;
        
        UISelection.UnlockGroup(group);
        group.UseHistory = false;
        var select = (a_selectable == null) ? group.DefaultSelectable : a_selectable;
        if (UISelection.TrySetGroup(group, select, false))
        {
            UISelection.LockGroup(group, null);
        }
        group.UseHistory = useHistory;
    }

    /// <summary>
    /// Creates the prefab for the chance type in the display container. The as cast yields null if
    /// the prefab is not a ChanceCard.
    /// </summary>
    public static ChanceCard CreateChanceCard(ChanceType a_chanceType)
    {
        var prefab = CardManager.Instance.GetChanceCardPrefab(a_chanceType);
        return Card.Create(prefab, DeckManager.Instance.DisplayContainer) as ChanceCard;
    }

    /// <summary>
    /// Deals the chosen card, ends the choice, and then calls a_callback with the chosen card. The
    /// callback runs after the discard batch finishes, or immediately when the remaining cards are
    /// kept.
    /// </summary>
    private void RemoveChanceCards(Card a_chosenCard, System.Action<Card> a_callback)
    {
        TriggerEffect("chance_cards_remove");
        
        if (a_chosenCard != null)
        {
            var container = DeckManager.Instance.DisplayContainer;
            if(m_container != null && m_container.value != null)
            {
                container = m_container;
            }

            Card.Deal(a_chosenCard, container);
        }

        // EndChoice returns the cards left in the choice, and these are either discarded or kept
        // and repositioned.
        var remainingCards = m_cardChoice.EndChoice();
        if (m_discardRemainingOnComplete.value)
        {            
            var d = new CardBatchDeal.Data
            {
                Cards = remainingCards,
                Callback = data =>
                {
                    a_callback.Invoke(a_chosenCard);
                }
            };
            Card.Discard(d);
        }else
        {
            m_cardChoice.Container.RepositionCards(null);
            a_callback.Invoke(a_chosenCard);
        }
        
    }

    /// <summary>
    /// Ignores clicks on objects without a Card and clicks made while the selection has a locked
    /// object, which covers the time after a pick is under way.
    /// </summary>
    private void OnChanceCardClicked(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card != null && card.Selectable.Selection.LockedObject == null)
        {
            Card selectedCard = card;

            // For a duplicate, the original swaps index and position with it, so the original ends
            // up where the player clicked and becomes the pick.
            if (m_duplicatedCards.Contains(card))
            {
                //This is a duplicated card, need to find the original and then select that instead
                var cards = m_cardChoice.Container.Cards;
                for (int i = 0; i < cards.Count; i++)
                {
                    var otherCard = cards[i];
                    if (otherCard.CardData.Id == card.CardData.Id && !m_duplicatedCards.Contains(otherCard))
                    {
                        m_cardChoice.Container.SwapCardIndicesAndPositions(card, otherCard);
                        selectedCard = otherCard;
                        break;
                    }
                }
            }

            // Only face-down cards can be picked; clicks during the face-up reveal do nothing.
            if (selectedCard.Flipped)
            {
                var twitch = TwitchManager.Instance;
                if (twitch != null)
                {
                    twitch.StopChanceVote();
                }
                selectedCard.Selectable.IsSelectable = false;
                // Computed after any swap, so it records the picked card's current position.
                m_chanceCardIndex = selectedCard.Container.Cards.IndexOfRef(selectedCard);
                
                //Reset our shuffle indication
                m_reShuffleConsumed = false;

                // Captured so that SelectCard can detect a reshuffle that started while the
                // selection event was still running.
                int selectCardIndex = m_shuffleIndex;
                
                UISelection.BlockSelection(m_cardChoice.Container.SelectableGroup);
                EventManager.Trigger<CardEventChanceSelected>(Agent.Make(selectedCard), c =>
                {
                    
                    SelectCard(selectedCard, selectCardIndex);
                });
            }
            
        }
    }

    /// <summary>
    /// Re-enables the card in either case, but selects, locks and reveals it only if the shuffle
    /// index still matches the value captured at the click.
    /// </summary>
    private void SelectCard(Card a_card, int a_selectCardIndex)
    {
        a_card.Selectable.IsSelectable = true;
        if (a_selectCardIndex == m_shuffleIndex)
        {
            SelectGroup(a_card.Selectable);
            UISelection.LockHoveredObject(a_card.Selectable);
            StartCoroutine(RevealChances(a_card));
        }
    }

    /// <summary>
    /// Flips every card face up, waits for the transitions, and restores each card's default
    /// material, undoing the materials set in HideChoiceCards. With a selected card, it then plays
    /// the card's choose effect, waits 0.2 seconds, blocks the card's selection and removes the
    /// hand.
    /// </summary>
    private IEnumerator RevealChances(Card a_selectedCard = null)
    {
        if (a_selectedCard != null)
        {
            TriggerEffect("chance_cards_reveal");
        }

        var cards = m_cardChoice.Container.Cards;
        foreach (Card card in cards)
        {
            card.Flipped = false;
        }
        m_cardChoice.Container.RepositionCards();
        yield return StartCoroutine(m_cardChoice.Container.WaitForCardTransitions());

        foreach (Card card in cards)
        {
            if (card == null)
            {
                Debug.LogError("ChoiceContainer has a null card - inform Jordan and/or Casey");
            }
            
            if (card.CardTemplate == null)
            {
                Debug.LogError($"ChoiceContainer has a card ({card.CardData.Id}) without a CardTemplate - inform Jordan and/or Casey", card);
            }
            card.CardTemplate.CardMaterial = card.GetDefaultMaterial();
        }

        if (a_selectedCard != null)
        {
            UIManager.Instance.TriggerEffect(a_selectedCard.OnMinigameChooseEffect, null);
            yield return new WaitForSeconds(0.2f);
            UISelection.BlockSelection(a_selectedCard.Selectable);
            Voice.Instance.PostTrigger(Voice.Trigger.ChanceSelect);
            RemoveChanceCards(a_selectedCard, OnChanceChosen);
        }
    }
    
    private void OnChanceChosen(Card a_card)
    {
        m_result = a_card;

        // A ChanceCard writes its type to m_chanceVar; any other card is recorded as a link in
        // m_bbCardsChosen instead.
        ChanceCard chanceCard = a_card as ChanceCard;
        if (chanceCard != null)
        {
            m_chanceVar.value = chanceCard.ChanceType;
        }
        else if(m_bbCardsChosen != null && m_bbCardsChosen.value != null)
        {
            m_bbCardsChosen.value.Add(new CardLink(a_card));
        }

        if (m_useBBCards)
        {
            if(m_bbCardsRemaining != null && m_bbCardsRemaining.value != null)
            {
                //iterate all the cards provided and find any BUT the chosen one
                for (int i = 0; i < m_bbCards.value.Count; ++i)
                {
                    // Compares the resolved cards by reference, so only the link that resolves to
                    // the chosen card instance is excluded.
                    if (m_bbCards.value[i].Resolve() != a_card)
                    {
                        m_bbCardsRemaining.value.Add(m_bbCards.value[i]);
                    }
                }
            }
            
            if (m_clearList)
            {
                //clear the cards we had provided
                m_bbCards.value.Clear();
            }
        }

        // Collects whichever ChanceCards the choice container still lists at this point, after
        // EndChoice and any discard.
        if (m_remainingChanceCards.value != null)
        {
            for (int i = 0; i < m_cardChoice.Container.Cards.Count; ++i)
            {
                var chance = m_cardChoice.Container.Cards[i] as ChanceCard;
                if (chance != null)
                {
                    m_remainingChanceCards.value.Add(new CardLink(chance));
                }
            }
        }
        // Releases the selection block placed on the chosen card before the completion events run.
        UISelection.UnlockGroup(a_card.Selectable);
        
        Complete1(a_card);
    }
    
    /// <summary>
    /// Completion is a callback chain: CardEventChanceComplete, then SimpleEventChanceComplete,
    /// then CompleteComplete.
    /// </summary>
    private void Complete1(Card a_card)
    {
        EventManager.Trigger<CardEventChanceComplete>(Agent.Make(a_card), a => Complete2(a_card));
    }
    
    private void Complete2(Card a_card)
    {
        EventManager.Trigger<SimpleEventChanceComplete>(Agent.Make(a_card), a => CompleteComplete(a_card));
    }

    /// <summary>
    /// Posts analytics, starts the camera transition without waiting for it, removes the lighting
    /// preset added in Setup, notifies OnCompleted listeners and ends the action as a success.
    /// </summary>
    private void CompleteComplete(Card a_card)
    {
        Analytics.PostChanceComplete(this);
        StartCoroutine(TransitionCameraOut());
        LightingManager.Instance.Remove(LightingManager.Instance.Preset_CaravanOff.LightSettings);
        OnCompleted?.Invoke(this);
        EndAction(true);
    }
    
    /// <summary>
    /// Combines the dungeon's shuffle for the difficulty with the offsets. For example, count 5
    /// with a dungeon offset of -2 and a task offset of -4 gives -1, which is clamped to 1. Speed
    /// 1.5 with an offset of -2 gives -0.5, which is clamped to 0.
    /// </summary>
    private IEnumerator ChanceShuffle(ChanceDifficulty a_difficulty)
    {
        TriggerEffect("chance_cards_shuffle_start");
        
        var dungeon = Challenge.Instance.Dungeon;
        var shuffle = dungeon.GetChanceShuffle(a_difficulty);

        //make sure our count is at least 1
        int shuffleCount = Mathf.Max(1, shuffle.Count + dungeon.ChanceShuffleCountOffset + m_difficultyShuffleCountOffset.value);
        //make sure our speed is at least 0
        float speed =  Mathf.Max(0, shuffle.Speed + m_difficultyShuffleSpeedOffset.value);

        yield return StartCoroutine(m_cardChoice.AnimatedShuffle(shuffleCount, speed));
        
        TriggerEffect("chance_cards_shuffle_stop");
    }

    /// <summary>
    /// Flips every card face down. Cards with the default appearance get a face-down material:
    /// while a Twitch chance vote is possible, it comes from the Twitch chance appearance;
    /// otherwise non-chance cards use their own appearance's chance material. In both cases the
    /// material is chosen by rarity and a hash of the instance id.
    /// </summary>
    private void HideChoiceCards()
    {
        List<Card> cards = m_cardChoice.Container.Cards;

        foreach (var card in cards)
        {
            card.Flipped = true;
            if (card.IsDefaultAppearance)
            {
                if (card is ChanceCard)
                {
                    var twitch = TwitchManager.Instance;
                    if (twitch && twitch.IsConnected && twitch.CanVoteOnChance)
                    {
                        card.CardTemplate.CardMaterial = twitch.ChanceCardAppearance.GetMaterial(card.Rarity, card.CardData.InstanceId.GetHashCode());
                    }
                }
                else
                {
                    var twitch = TwitchManager.Instance;
                    if (twitch && twitch.IsConnected && twitch.CanVoteOnChance)
                    {
                        card.CardTemplate.CardMaterial = twitch.ChanceCardAppearance.GetMaterial(card.Rarity, card.CardData.InstanceId.GetHashCode());
                    }
                    else
                    {
                        CardAppearance appearance = card.Appearance;
                        if (appearance != null)
                        {
                            card.CardTemplate.CardMaterial = appearance.GetChanceMaterial(card.Rarity, card.CardData.InstanceId.GetHashCode());
                        }
                    }
                }
            }
        }
        m_cardChoice.Container.RepositionCards();
    }
    
    /// <summary>
    /// All effect names in this task are routed to the encounter panel of the card table.
    /// </summary>
    private void TriggerEffect(string a_effect)
    {
        CardTableManager.Instance.EncounterPanel.TriggerEffect(a_effect);
    }

    public string Title => "Chance Cards";

    /// <summary>
    /// Yields cards only when blackboard cards are used and the parameter holds a direct value
    /// rather than a blackboard variable. Links that resolve to null are skipped.
    /// </summary>
    public IEnumerable<Card> GetCards()
    {
        if (m_useBBCards && !m_bbCards.useBlackboard && m_bbCards.value != null)
        {
            for (int i = 0; i < m_bbCards.value.Count; i++)
            {
                var existingCard = m_bbCards.value[i].Resolve();
                if (existingCard != null)
                {
                    yield return existingCard;
                }
            }
        }
    }

    /// <summary>
    /// Always reports the single Chance keyword.
    /// </summary>
    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Chance;
        }
    }
}
