/*
 * Lets the player browse shop stock as a sorted card choice, inspect a card in a zoom view, and
 * either pick it for a transaction or back out. OnExecute sets up the choice. Selecting a card
 * opens the examine view: its confirm records the pick, and its cancel deals the card back into
 * the choice. A confirmed pick and backing out of the browser both go through OnChoiceComplete,
 * which closes the shop menu, writes the cards left in the choice to the blackboard and ends the
 * action. The string library nested in OnExecute is removed there, so the two must stay paired.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

[Category("Shop")]
[Name("Shop Card Browser")]
public class ShopCardBrowserTask : ActionTask
{
    /// <summary>
    /// Orders cards by price within an equipment category; None leaves price out, so titles decide.
    /// </summary>
    [SerializeField]
    public ShopCardBrowserTask.SortType m_sortBy;

    [SerializeField] [HideInInspector] public BBParameter<List<CardLink>> m_stock = new BBParameter<List<CardLink>>();
    /// <summary>
    /// Output: the confirmed card, or null when the stock is empty or the player backs out.
    /// </summary>
    [SerializeField] [HideInInspector] public BBParameter<CardLink> m_selectedCard = new BBParameter<CardLink>();
    /// <summary>
    /// Output: refilled with the cards still in the choice when it ends, if a list is bound.
    /// </summary>
    [SerializeField] [HideInInspector] public BBParameter<List<CardLink>> m_remainingCards = new BBParameter<List<CardLink>>();
    [SerializeField] public BBParameter<StringLink> m_navBarText = new BBParameter<StringLink>();
    [SerializeField] public BBParameter<StringLink> m_transactionButtonText = new BBParameter<StringLink>();
    /// <summary>
    /// When false, no cancel action is given, so the browser offers no way back.
    /// </summary>
    [SerializeField] public BBParameter<bool> m_allowBack = new BBParameter<bool>(true);

    /// <summary>
    /// Cached in OnExecute and used by all later callbacks, which run after OnExecute returns.
    /// </summary>
    private CardChoice m_cardChoice;

    public enum SortType
    {
        None,
        Ascending,
        Descending,
    }

    private StringLibrary StringLibrary
    {
        get
        {
            // Requires the owning system to implement IStringLibraryOwner; otherwise the cast
            // gives null and this access throws.
            return (ownerSystem as IStringLibraryOwner).StringLibrary;
        }
    }

    protected override string info
    {
        get
        {
            return "Browse Shop stock in " + m_stock;
        }
    }

    protected override void OnExecute()
    {
        Shop shop = Encounter.Instance.Shop;

        m_cardChoice = UI3D.Instance.CardChoice;
        if(m_stock.value.Count > 0)
        {
            Action<UISelectable> cancelAction = null;
            if(m_allowBack.value)
                cancelAction = OnChoiceCancelled;

            // Nested so that UI strings also resolve while the choice is shown; it is undone in
            // OnChoiceComplete.
            StringLibrary.AddNestedLibrary(UIManager.StringLibrary);

            IStringLibraryReader navText = m_navBarText.value;
            // A nav text with no key falls back to the shop's own text.
            if (navText == null || !navText.HasKey)
            {
                navText = shop.GetNavbarText();
            }
              
            List<Card> cards = m_stock.value.Resolve<CardLink, Card>().ToList();
            // Prices are read in the shop's active currency at the time of sorting.
            cards.Sort((a, b) => { return Compare(a, b, shop.ActiveState.Currency); });
            CardChoice.ChoiceData choiceData = new CardChoice.ChoiceData()
            {
                cards = cards,
                text = navText,
                contextStringLibrary = StringLibrary,
                continueAction = OnChoiceSelected,
                continueText = UIStrings.Instance.Inspect,
                cancelAction = cancelAction,
                cancelText = UIStrings.Instance.Back,
                fallthroughCancelAction = cancelAction,
                fallthroughCancelText = UIStrings.Instance.Back,
                allowNavBar = true,
            };

            m_cardChoice.SetupChoice(choiceData, OnChoiceSetup);
        }
        else
        {
            m_selectedCard.value = null;
            EndAction();
        }
	}

    // used to sort the cards
    private int Compare(Card a_cardA, Card a_cardB, ShopState.ShopCurrency a_currency)
    {
        // Keys are applied in order: equipment category, then price, then title, and the first
        // non-zero result wins. For example, two cards of the same category priced 30 and 50 give
        // -1 under Ascending, so the 30 card comes first; under None they fall through to title
        // order.
        int comparison = CompareEquipmentType(a_cardA, a_cardB);
        if (comparison != 0)
        {
            return comparison;
        }

        comparison = ComparePurchaseable(a_cardA, a_cardB, a_currency);
        if (comparison != 0)
        {
            return comparison;
        }

        // When the first card has no cached title, the pair is treated as equal.
        if (a_cardA != null && a_cardB != null && a_cardA.CachedTitle != null)
        {
            return a_cardA.CachedTitle.CompareTo(a_cardB.CachedTitle);
        }

        return 0;
    }

    /// <summary>
    /// Returns 0 unless both cards are equipment of different categories, so mixed or non-equipment
    /// pairs fall through to price.
    /// </summary>
    private int CompareEquipmentType(Card a_cardA, Card a_cardB)
    {
        EquipmentCard eA = a_cardA as EquipmentCard;
        if (eA != null)
        {
            EquipmentCard eB = a_cardB as EquipmentCard;
            if (eB != null && eA.EquipmentCategory != eB.EquipmentCategory)
            {
                return EquipmentCard.GetEquipmentOrder(eA.EquipmentCategory).CompareTo(EquipmentCard.GetEquipmentOrder(eB.EquipmentCategory));
            }
        }
        return 0;
    }

    private int ComparePurchaseable(Card a_cardA, Card a_cardB, ShopState.ShopCurrency a_currency)
    {
        IPurchasable purchaseableA = a_cardA as IPurchasable;
        if (purchaseableA != null)
        {
            IPurchasable purchaseableB = a_cardB as IPurchasable;
            if (purchaseableB != null)
            {
                // Descending swaps the operands rather than negating the result.
                if (m_sortBy == SortType.Ascending)
                {
                    return purchaseableA.Value(a_currency).CompareTo(purchaseableB.Value(a_currency));
                }
                else if (m_sortBy == SortType.Descending)
                {
                    return purchaseableB.Value(a_currency).CompareTo(purchaseableA.Value(a_currency));
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Runs once the choice is set up; pushes the shop menu and initialises its values from the
    /// choice's browser.
    /// </summary>
    private void OnChoiceSetup()
    {
        MenuManager.Instance.Push(UIShop.Instance.Menu);
        UIShop.Instance.InitValues(m_cardChoice.Browser);
    }

    /// <summary>
    /// Opens the examine view for the chosen card and blocks selection on it while it is zoomed.
    /// </summary>
    private void OnChoiceSelected(UISelectable a_selectable)
    {
        UIShop.Instance.CleanupValues();

        MenuManager.Instance.Push(UIShop.Instance.ExamineMenu);
        Card card = a_selectable.GetComponent<Card>();

		UI3D.Instance.DarkenStrip(true);
        Player.Instance.SeeCard(card);
        if (card is EquipmentCard || card is ModifierCard)
        {
            UI2D.Instance.NewCardInfoPanel.Set(card);
        }

        UISelection.BlockSelection(a_selectable);

        Action<Card> confirmAction = null;
        IStringLibraryReader confirmText = null;
        // The confirm button is offered only when the shop can transact this card; otherwise
        // confirmAction stays null.
        if (Encounter.Instance.Shop.CanTransact(card as IPurchasable))
        {
            confirmAction = ExamineChoice_Confirm;
            confirmText = m_transactionButtonText.value;
            if (confirmText == null || !confirmText.HasKey)
            {
                confirmText = Encounter.Instance.Shop.GetButtonText();
            }
        }

        CardZoom.ZoomData zoomData = new CardZoom.ZoomData()
        {
            Card = card,
            ConfirmAction = confirmAction,
            ConfirmText = confirmText,
            CancelAction = ExamineChoice_Cancel,
            CancelText = UIStrings.Instance.Back,
        };
        UI3D.Instance.CardZoom.Zoom(zoomData);
    }

    private void ExamineChoice_Confirm(Card a_card)
    {
        // Pops only the examine menu; the shop menu is popped later in OnChoiceComplete.
        MenuManager.Instance.Pop(UIShop.Instance.ExamineMenu.Priority);
        UI2D.Instance.NewCardInfoPanel.Set(null);
        m_selectedCard.value = new CardLink(a_card);
        OnChoiceComplete();
    }

    private void ExamineChoice_Cancel(Card a_card)
    {
        UISelection.BlockSelection(a_card.Selectable);
        MenuManager.Instance.Pop(UIShop.Instance.ExamineMenu.Priority);
        UI2D.Instance.NewCardInfoPanel.Set(null);
  
        // Returns the card to the choice container at the index it was taken from, and restores
        // selection once dealing completes.
        Card.Deal(a_card, m_cardChoice.Container, m_cardChoice.Container.LastRemovedIndex, (Card c, CardContainer cc) => ExamineChoice_CancelComplete(c));

		UI3D.Instance.DarkenStrip(false);
    }

    private void ExamineChoice_CancelComplete(Card a_card)
    {
		UIShop.Instance.RefreshValues();

		UISelectable s = a_card.Selectable;
        bool wasInMotion = s.SelectableInMotion;
        // This flag is held true while the selection group is switched, then restored to its
        // previous value.
        s.SelectableInMotion = true;
        
        UISelectableGroup choiceGroup = m_cardChoice.SelectableGroup;
        UISelection.UnlockHoveredObject(choiceGroup);
        UISelection.UnlockGroup(choiceGroup);
        // The choice group is locked again only if the container's group could be made current.
        if (UISelection.TrySetGroup(m_cardChoice.Container.SelectableGroup))
        {
            UISelection.LockGroup(choiceGroup, choiceGroup);
        }

        s.SelectableInMotion = wasInMotion;
    }

    private void OnChoiceCancelled(UISelectable a_selectable)
    {
        m_selectedCard.value = null;
        OnChoiceComplete();
    }

    private void OnChoiceComplete()
    {
        UIShop.Instance.Cleanup();
        MenuManager.Instance.Pop(UIShop.Instance.Menu.Priority);
        // Selection is blocked before the choice ends; the cards EndChoice returns feed
        // m_remainingCards.
        UISelection.BlockSelection(m_cardChoice.SelectableGroup);
        List<Card> cards = m_cardChoice.EndChoice(true);

        if(m_remainingCards.value != null)
        {
            m_remainingCards.value.Clear();
            for(int i = 0; i < cards.Count; ++i)
            {
                m_remainingCards.value.Add(new CardLink(cards[i]));
            }
        }
        StringLibrary.RemoveNestedLibtrary(UIManager.StringLibrary);
        EndAction();
    }
}
