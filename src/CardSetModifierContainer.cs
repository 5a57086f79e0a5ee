/*
 * Presents reward tokens as face-down cards in a selectable set, then sends them to their decks.
 * Each reward's card is created in the dealing container, given its token data and dealt here.
 * Selecting a card reveals it, shows its reward text as the title, raises OnCardUnlocked once it
 * has repositioned, and moves selection to the next selectable card. Selecting the add control
 * deals every card to the deck picked by its type. Layouts come either by card count from
 * m_layouts or by type from m_layoutDefinitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ModifierCardEntry = ModifierCard;
using EncounterCardEntry = EncounterCard;

public class CardSetModifierContainer : CardContainer
{
    [SerializeField]
    private UILabel m_titleText;

    [SerializeField]
    private Transition m_titleTransition;

    #region Add Selectable settings
    [SerializeField]
    private UISelectable m_addSelectable;
    #endregion

    [SerializeField]
    private CardContainerLayout[] m_layouts;

    /// <summary>
    /// SetLayoutForRewards picks SingleFeature when exactly one card is added, Default otherwise.
    /// </summary>
    public enum TokenDisplayLayout
    {
        Default,
        SingleFeature
    }

    /// <summary>
    /// Inspector pairing of a layout type with its layout; Awake copies these into
    /// m_layoutMappings.
    /// </summary>
    [System.Serializable]
    private struct DisplayLayoutDef
    {
        public TokenDisplayLayout LayoutType;
        public CardContainerLayout Layout;
    }

    [SerializeField]
    private DisplayLayoutDef[] m_layoutDefinitions;

    /// <summary>
    /// Static, so listeners hear reveals from every instance; raised from the reposition callback
    /// of a selected card.
    /// </summary>
    public static CardDelegate OnCardUnlocked;

    private Dictionary<TokenDisplayLayout, CardContainerLayout> m_layoutMappings;

    public RadialLayout RadialLayout
    {
        get { return Layout as RadialLayout; }
    }

    /// <summary>
    /// Write-only. Example with three layouts: 1 selects index 0, 2 selects 1, 5 clamps to 2, and 0
    /// clamps to 0.
    /// </summary>
    public int CardCount
    {
        set
        {
            var layoutIndex = Mathf.Clamp(value - 1, 0, m_layouts.Length - 1);
            SetLayout(m_layouts[layoutIndex]);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        SelectableGroup.SelectAction = OnCardSelected;
        m_addSelectable.SelectAction = OnAddSelected;

        m_layoutMappings = new Dictionary<TokenDisplayLayout, CardContainerLayout>();

        // Dictionary.Add throws on a repeated key, so each layout type may appear only once in the
        // inspector.
        foreach (DisplayLayoutDef def in m_layoutDefinitions)
        {
            m_layoutMappings.Add(def.LayoutType, def.Layout);
        }
    }

    public void SetTitle(StringLink title, LocalStringLibrary library)
    {
        // A missing title or library hides the title rather than changing its text.
        if (title == null || library == null)
        {
            m_titleTransition.SetAutoHide(false);
        }
        else
        {
            m_titleTransition.SetAutoShow();
            UIUtils.SetLabelText(m_titleText, title, library);
        }
    }

    /// <summary>
    /// Fortune and modifier cards of any other subtype, and any unmatched card kind, fall back to
    /// the offscreen container.
    /// </summary>
    private CardContainer GetTargetContainer(Card a_card)
    {
        var deckMgr = DeckManager.Instance;
        if (a_card is EncounterCard)
        {
            return deckMgr.EncounterDeck;
        }

        if (a_card is EquipmentCard)
        {
            return deckMgr.EquipmentDeck;
        }

        if (a_card is MonsterCard)
        {
            return deckMgr.MonsterDeck;
        }

        if (a_card is FortuneCard)
        {
            FortuneCard fortune = a_card as FortuneCard;
            if (fortune.Type == FortuneCard.FortuneType.Gain)
            {
                return deckMgr.GainDeck;
            }
            else if (fortune.Type == FortuneCard.FortuneType.Pain)
            {
                return deckMgr.PainDeck;
            }
        }
        else if (a_card is ModifierCard)
        {
            ModifierCard modifier = a_card as ModifierCard;
            if (modifier.Type == ModifierCard.ModifierType.Blessing)
            {
                return deckMgr.BlessingDeck;
            }
            else if (modifier.Type == ModifierCard.ModifierType.Curse)
            {
                return deckMgr.CurseDeck;
            }
        }
        
        return deckMgr.OffscreenContainer;
    }

    protected override void OnCardRemoved(Card a_card)
    {
        base.OnCardRemoved(a_card);
        // Ends the reveal effect started when the card was selected.
        a_card.TriggerEffect("token_reveal_stop");

        if (m_cards.Count == 0)
        {
            m_titleTransition.SetAutoHide(false);
        }
    }

    /// <summary>
    /// Searches forward from the given card, then wraps from the start up to it, so the given card
    /// is never picked. Example: card at index 2 of 5 checks 3, 4, then 0, 1. A null card starts at
    /// index 0 with no wrap pass. Returns false when no selectable card is found.
    /// </summary>
    public bool SelectNextCard(Card a_card)
    {
        UISelectable nextSelectable = null;
        int nextCardIndex = (a_card != null) ? m_cards.IndexOfRef(a_card) : -1;

        // Find the next card selectable after the index of the current card
        for (int i = nextCardIndex + 1; i < m_cards.Count; ++i)
        {
            if (m_cards[i].Selectable.IsSelectable)
            {
                nextSelectable = m_cards[i].Selectable;
                break;
            }
        }

        // Loop around to the start of the list to find a selectable
        if (nextSelectable == null)
        {
            for (int i = 0; i < nextCardIndex; ++i)
            {
                if (m_cards[i].Selectable.IsSelectable)
                {
                    nextSelectable = m_cards[i].Selectable;
                    break;
                }
            }
        }
        
        if (nextSelectable != null)
        {
            // Unlock, clear, set and relock make the chosen card the group's locked selection.
            SelectableGroup.DefaultSelectable = nextSelectable;
            UISelection.UnlockGroup(SelectableGroup);
            UISelection.TryClearGroup(SelectableGroup);
            UISelection.TrySetGroup(SelectableGroup);
            UISelection.LockGroup(SelectableGroup, null);

            return true;
        }

        return false;
    }

    private void OnCardSelected(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if (card != null)
        {
            // Reveal the card, under the text of the reward it stands for
            card.Flipped = false;
            SetTitle(card.TokenData.Text, card.TokenData.Library);
            card.TriggerEffect("token_reveal_start");

            // Disable the selectable
            card.Selectable.enabled = false;

            var reposition = new RepositionData()
            {
                Card = card,
                Callback = (mc, mt) =>
                {
                    OnCardRepositioned(card);
                }
            };
            // OnCardUnlocked is raised from this reposition callback rather than at selection
            // time.
            RepositionCard(reposition);

            if (card.Rarity == CardRarity.Brimstone)
            {
                card.TriggerEffect("reveal_brimstone_start");
            }
            else if (card.Rarity == CardRarity.Platinum)
            {
                card.TriggerEffect("reveal_rare_start");
            }

            if (!SelectNextCard(card))
            {
                //No more cards left... select "Next" CTA
                UISelection.TryHover(m_addSelectable);
                UISelection.LockHoveredObject(m_addSelectable);
            }
        }
    }

    private void OnCardRepositioned(Card card)
    {
        if (OnCardUnlocked != null)
        {
            OnCardUnlocked(card);
        }
    }

    /// <summary>
    /// Takes m_cards[0] each pass, so the loop ends only once dealing has emptied the list;
    /// reward_added plays on the first card only.
    /// </summary>
    private void OnAddSelected(UISelectable a_selectable)
    {
        UISelection.UnlockHoveredObject(a_selectable);
        UISelection.TryClearHover(a_selectable);

        bool triggered = false;

        while (m_cards.Count > 0)
        {
            Card card = m_cards[0];
            
            Card.Deal(card.Container, GetTargetContainer(card));
            if (!triggered)
            {
                card.TriggerEffect("reward_added");
                triggered = true;
            }
        }
    }

    /// <summary>
    /// Coroutine: for each token in list order, steps the card's creation one frame at a time, then
    /// repositions the new card, applies its token data and deals from the dealing container to
    /// here.
    /// </summary>
    public IEnumerator DisplayRewards(List<Token.Data> a_data)
    {
        // Populate with cards for rewards
        foreach (Token.Data data in a_data)
        {
            Card newCard = null;
            var enumerator = Card.Create(data.Entry.Card, m_dealingContainer, (card) => newCard = card);
            while (enumerator.MoveNext())
            {
                yield return null;
            }

            RepositionCard(new RepositionData()
            {
                Card = newCard
            });

            newCard.SetupTokenCard(data);

            //certain rewards don't flip on their own and have their own animations
            Card.Deal(m_dealingContainer, this);

            yield return null;
        }
    }

    /// <summary>
    /// Same steps as the list overload of DisplayRewards, but entries are sorted by GetOrder first.
    /// </summary>
    private IEnumerator PopulateTokenStack(List<Token.Data> a_data)
    {
        // Populate with cards for rewards
        foreach (var entry in a_data.OrderBy(e => GetOrder(e.Entry.Card)))
        {
            Card newCard = null;
            var enumerator = Card.Create(entry.Entry.Card, m_dealingContainer, (card) =>
            {
                newCard = card;
            });
            while (enumerator.MoveNext())
            {
                yield return null;
            }

            RepositionCard(new RepositionData()
            {
                Card = newCard
            });

            newCard.SetupTokenCard(entry);

            //certain rewards don't flip on their own and have their own animations
            Card.Deal(m_dealingContainer, this);

            yield return null;
        }
    }
	/// <summary>
	/// If no layout is mapped to the chosen type, the current layout stays.
	/// </summary>
	public void SetLayoutForRewards(CardRewards a_rewards )
	{
        var layoutType = TokenDisplayLayout.Default;
        if (a_rewards.Add.Count == 1)
        {
            layoutType = TokenDisplayLayout.SingleFeature;
        }

        CardContainerLayout cardLayout;
        if (m_layoutMappings.TryGetValue(layoutType, out cardLayout))
            SetLayout(cardLayout);
	}
	
    /// <summary>
    /// With Add entries, the offscreen containers are emptied, each entry's card is created through
    /// DeckManager in GetOrder order, then matched by id in the dealing container and given its
    /// token data. Otherwise each curse or encounter token in List gets a card built from its table
    /// row. Either path ends with one transition deal from the dealing container using the current
    /// fortune's reveal sound and timing.
    /// </summary>
    public IEnumerator DisplayRewards(CardRewards a_rewards, StringLink a_text = null, LocalStringLibrary a_library = null, bool a_dealFromDeck = false)
    {
        var deckMgr = DeckManager.Instance;

        // Make sure the save data picked cards for us
        if (a_rewards.Add.Count > 0)
        {
            // Make sure there are enough cards (Add)
            while (deckMgr.OffscreenContainer.Cards.Count > 0)
            {
                Card card = deckMgr.OffscreenContainer.Cards[0];
                deckMgr.OffscreenContainer.ReleaseCard(card);
                deckMgr.OffscreenContainerFortune.ReleaseCard( card );
            }
            foreach (var entry in a_rewards.Add.OrderBy(e => GetOrder(e.Card)))
            {
                var enumerator = DeckManager.Instance.CreateEntry(entry.Card);
                while (enumerator.MoveNext())
                {
                    yield return null;
                }
            }
            
            // Setup the tokens from the enum data
            foreach (CardRewards.Entry entry in a_rewards.Add)
            {
                // Matched by card id, so two entries with the same id both find the first such
                // card.
                Card card = m_dealingContainer.Cards.Find(c => c.CardData.Id == entry.Card.CardData.Id);
                if (card != null)
                {
                    card.SetupTokenCard(new Token.Data()
                    {
                        Entry = entry,
                        Remove = new List<CardRewards.Entry>()
                    });
                }
                // One fortune-container deal per Add entry when a_dealFromDeck is set.
                if(a_dealFromDeck)
                {
                    Card.Deal( deckMgr.OffscreenContainerFortune, deckMgr.Fortune, null );
                }
            }
            
            // Show the starter
            yield return Card.DealAllWithTransition(m_dealingContainer, this, true, FortuneManager.Instance.CurrentFortune.RevealSound, FortuneManager.CardTransitionTime, FortuneManager.CardTransitionDelay);
        }
        else if (a_rewards.List != null)
        {
            // Skip deal animation and just populate the cards
            foreach (FortuneToken token in a_rewards.List)
            {
                // Lookup the reward based on the type
                if (token is CurseToken)
                {
                    CurseToken curseToken = token as CurseToken;

					// The token's CardId selects the modifier row the card is built from.
					ModifierCardEntry entry = TableManager.Instance.ModifierTable.Find( ( e ) => e.Id == curseToken.CardId );

                    // Create the card
                    var enumerator = Card.Create(entry, deckMgr.OffscreenContainer, (card) =>
                    {
                        card.SetupTokenCard(new Token.Data()
                        {
                            Entry = new CardRewards.Entry()
                            {
                                Card = entry,
                                Fortune = null
                            }
                        });
                    });

                    while (enumerator.MoveNext())
                    {
                        yield return null;
                    }
                }
                else if (token is EncounterToken)
                {
                    // A shuffle token creates no card and is skipped. Later tokens and the final
                    // deal still run.
                    if (token.Id == CardRewards.SHUFFLE_ID)
                    {
                        continue;
                    }

                    EncounterToken encounterToken = token as EncounterToken;

					// The token's CardId selects the encounter row the card is built from.
					EncounterCardEntry entry = TableManager.Instance.EncounterTable.Find( ( e ) => e.Id == encounterToken.CardId );

                    // Create the card
                    var enumerator = Card.Create(entry, deckMgr.OffscreenContainer, (card) =>
                    {
                        card.SetupTokenCard(new Token.Data()
                        {
                            Entry = new CardRewards.Entry()
                            {
                                Card = entry,
                                Fortune = null
                            }
                        });
                    });

                    while (enumerator.MoveNext())
                    {
                        yield return null;
                    }
                }
            }

            // Show the starter
            yield return Card.DealAllWithTransition(m_dealingContainer, this, true, FortuneManager.Instance.CurrentFortune.RevealSound, FortuneManager.CardTransitionTime, FortuneManager.CardTransitionDelay);
        }
    }

    /// <summary>
    /// Sort key for creation order: fortune 0, equipment 1, encounter 2, monster 3, other 4.
    /// OrderBy is stable, so equal keys keep list order.
    /// </summary>
    private int GetOrder(Card a_card)
    {
        var cardType = a_card.GetType();
        if (typeof(FortuneCard).IsAssignableFrom(cardType))
        {
            return 0;
        }
        if (typeof(EquipmentCard).IsAssignableFrom(cardType))
        {
            return 1;
        }
        if (typeof(EncounterCard).IsAssignableFrom(cardType))
        {
            return 2;
        }
        if (typeof(MonsterCard).IsAssignableFrom(cardType))
        {
            return 3;
        }
        return 4;
    }
}
