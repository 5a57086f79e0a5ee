/*
 * Represents one slot on the customisation screen that holds cards of a single customisation type
 * in a card container. It also hands its selectable, prompt text and layout objects to the
 * screen's states. NextCard reads the container's top card, casts it to CustomisationCard and
 * remembers the result as the selected card. The cast gives null when the top card is of another
 * class. Hovering the slot's own selectable plays a child position tween forward, and the tween
 * plays in reverse when the hover ends. The hover handler is subscribed in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;

public class UICustomisationSlot : MonoBehaviour
{
    [SerializeField]
    private CustomisationCard.CustomisationType m_cardType;
    [SerializeField]
    private CardContainer m_container;
    [SerializeField]
    private UISelectable m_selectable;
    [SerializeField]
    private UISelectable m_layoutController;
    [SerializeField]
    private UIInventoryExpandLayout m_expandedLayoutPrefab;
    [SerializeField]
    private StringLink m_promptText;

    private CustomisationCard m_currentSelectedCard;

    public UISelectable Selectable
    {
        get
        {
            return this.m_selectable;
        }
    }

    public CardContainer Container
    {
        get
        {
            return this.m_container;
        }
    }

    public CustomisationCard SelectedCard
    {
        get
        {
            return this.m_currentSelectedCard;
        }
    }

    public UISelectable LayoutController
    {
        get
        {
            return this.m_layoutController;
        }
    }

    public UIInventoryExpandLayout ExpandedLayout
    {
        get
        {
            // Read from whatever layout the container currently has, not from
            // m_expandedLayoutPrefab; gives null when that layout is not a
            // UIInventoryExpandLayout.
            return this.Container.Layout as UIInventoryExpandLayout;
        }
    }

    public StringLink PromptText
    {
        get
        {
            return this.m_promptText;
        }
    }

    public CustomisationCard.CustomisationType CardType
    {
        get
        {
            return this.m_cardType;
        }
    }

    public CustomisationCard NextCard()
    {
        this.m_currentSelectedCard = this.m_container.TopCard as CustomisationCard;
        return this.m_currentSelectedCard;
    }

    private void Awake()
    {
        Selectable.OnHoverEvent += OnHover;
    }

    private void OnDestroy()
    {
        Selectable.OnHoverEvent -= OnHover;
    }

    private void OnHover(UISelectable a_selectable, bool a_hover)
    {
        // The event may be raised for other selectables, so only hovers on this slot's own
        // selectable move the tween.
        if (a_selectable == Selectable)
        {
            // GetComponentInChildren also checks this GameObject itself and returns the first
            // TweenPosition it finds.
            var tween = GetComponentInChildren<TweenPosition>();

            if (a_hover)
            {
                tween.PlayForward();
            }
            else
            {
                tween.PlayReverse();
            }
        }
    }
}
