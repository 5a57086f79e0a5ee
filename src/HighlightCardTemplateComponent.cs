/*
 * Shows highlight GameObjects from a stack of highlight types, where only the top type's object is
 * visible. Card events push and pop types. Activation events switch between binding sets (default,
 * platinum, brimstone, customisation, twitch), each mapping Focus and Ghost to objects. A switch
 * hides the current object and shows the same type from the new set, so the stack survives it.
 * OnFree unsubscribes and clears everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HighlightCardTemplateComponent : CardTemplateComponent
{
    [SerializeField]
    private HighlightCardTemplateComponent.BindingConfig m_defaultBindings = new HighlightCardTemplateComponent.BindingConfig();

    [SerializeField]
    private HighlightCardTemplateComponent.BindingConfig m_platinumBindings = new HighlightCardTemplateComponent.BindingConfig();

    [SerializeField]
    private HighlightCardTemplateComponent.BindingConfig m_brimstoneBindings = new HighlightCardTemplateComponent.BindingConfig();

    [SerializeField]
    private HighlightCardTemplateComponent.BindingConfig m_customisationBindings = new HighlightCardTemplateComponent.BindingConfig();

    [SerializeField]
    private HighlightCardTemplateComponent.BindingConfig m_twitchBindings = new HighlightCardTemplateComponent.BindingConfig();

    private Stack<Card.HighlightType> m_stack = new Stack<Card.HighlightType>();

    /// <summary>
    /// Rebuilt by SetActiveBindings with exactly the Focus and Ghost entries. ClearHighlight
    /// empties it until the next SetCard.
    /// </summary>
    private Dictionary<Card.HighlightType, GameObject> m_activeBindings = new Dictionary<Card.HighlightType, GameObject>();

    private void Awake()
    {
        // Default bindings are set on Awake so the map is filled before any event arrives.
        this.SetActiveBindings(this.m_defaultBindings);
    }

    public override void SetCard(Card a_card)
    {
        if (a_card is CustomisationCard)
        {
            this.SetActiveBindings(this.m_customisationBindings);
        }
        else
        {
            this.SetActiveBindings(this.m_defaultBindings);
        }
        a_card.OnShowHighlight += OnPush;
        a_card.OnHideHighlight += OnPop;
        a_card.OnActivateEvent += OnActivateCard;
        a_card.OnEndActivateEvent += OnEndActivateCard;
    }

    protected override void OnFree(Card a_card)
    {
        a_card.OnShowHighlight -= OnPush;
        a_card.OnHideHighlight -= OnPop;
        a_card.OnActivateEvent -= OnActivateCard;
        a_card.OnEndActivateEvent -= OnEndActivateCard;
        this.ClearHighlight();
    }

    private void OnPush(Card.HighlightType a_type)
    {
        // The previous top is hidden unless it is the same type, which shares the same object.
        // Example: pushing Focus onto Ghost hides Ghost and shows Focus.
        if (this.m_stack.Count > 0)
        {
            Card.HighlightType key = this.m_stack.Peek();
            if (key != a_type)
            {
                this.m_activeBindings[key].SetActive(false);
            }
        }
        this.m_stack.Push(a_type);
        this.m_activeBindings[a_type].SetActive(true);
    }

    private void OnPop(bool a_popAll)
    {
        if (this.m_stack.Count > 0)
        {
            Card.HighlightType key = this.m_stack.Pop();
            // On a single pop, if the entry below is the same type, its object stays on.
            if ((a_popAll || this.m_stack.Count == 0 || this.m_stack.Peek() != key))
            {
                this.m_activeBindings[key].SetActive(false);
            }
        }
        // On a single pop the new top is shown again. Pop-all only had to hide the top object,
        // because lower entries were never visible, so the rest is simply cleared.
        if (!a_popAll)
        {
            if (this.m_stack.Count > 0)
            {
                Card.HighlightType key = this.m_stack.Peek();
                this.m_activeBindings[key].SetActive(true);
            }
            return;
        }
        this.m_stack.Clear();
    }

    private void OnActivateCard(Card a_card)
    {
        switch (a_card.Rarity)
        {
            case CardRarity.Platinum:
                {
                    this.SetActiveBindings(this.m_platinumBindings);
                    break;
                }
            case CardRarity.Brimstone:
                {
                    this.SetActiveBindings(this.m_brimstoneBindings);
                    break;
                }
        }
        // Checked after the rarity switch, so a twitch gift overrides Platinum or Brimstone
        // bindings.
        if (a_card.CardData.KeyData.GetInt("TwitchGift", 0) == 1)
        {
            this.SetActiveBindings(this.m_twitchBindings);
        }
    }

    private void OnEndActivateCard(Card a_card)
    {
        // Only Platinum and Brimstone revert to the default set here.
        switch (a_card.Rarity)
        {
            case CardRarity.Platinum:
            case CardRarity.Brimstone:
                {
                    SetActiveBindings(this.m_defaultBindings);
                    break;
                }
        }
    }

    private void SetActiveBindings(HighlightCardTemplateComponent.BindingConfig a_config)
    {
        // The current top is hidden through the old map, and the same type is shown again through
        // the new one.
        if (this.m_stack.Count > 0)
        {
            this.m_activeBindings[this.m_stack.Peek()].SetActive(false);
        }
        this.m_activeBindings.Clear();
        this.m_activeBindings.Add(Card.HighlightType.Focus, a_config.Focus);
        this.m_activeBindings.Add(Card.HighlightType.Ghost, a_config.Ghost);
        if (this.m_stack.Count > 0)
        {
            this.m_activeBindings[this.m_stack.Peek()].SetActive(true);
        }
    }

    private void ClearHighlight()
    {
        // Only the top object can be visible, so hiding it is enough before clearing both
        // collections.
        if (this.m_stack.Count > 0)
        {
            this.m_activeBindings[this.m_stack.Peek()].SetActive(false);
        }
        this.m_stack.Clear();
        this.m_activeBindings.Clear();
    }

    /// <summary>
    /// Inspector pair of objects for the Focus and Ghost highlight types.
    /// </summary>
    [Serializable]
    public class BindingConfig
    {
        public GameObject Focus;

        public GameObject Ghost;
    }

    [Serializable]
    public class Binding
    {
        public GameObject GameObject;

        public Card.HighlightType HighlightType;
    }
}
