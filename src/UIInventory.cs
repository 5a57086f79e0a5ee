/*
 * Runs the inventory screen. It holds the seven equipment slots, the context and zoom card
 * containers, the browser buttons and the lighting presets, and hands them to a state machine that
 * is initialised with this object in Awake. Start registers each slot's container for slot
 * selection and darkening, then pushes the closed state. Equipping is a chain of callbacks: the
 * occupied slot's card is unequipped and reserved, then the new card is unreserved and equipped,
 * and only then is the caller told it succeeded. Context states are cycled by index with
 * wrap-around, and listeners are told which state was removed and which was set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIInventory : MonoBehaviour
{
    #region Inspector Interface

    [SerializeField]
    private UIInventoryStateMachine m_stateMachine;
    [SerializeField]
    private UISelectableGroup m_selectableGroup;
    [SerializeField]
    private UISelectableGroup m_slotSelectableGroup;

    [SerializeField]
    private UIInventorySlot m_weaponSlot;
    [SerializeField]
    private UIInventorySlot m_shieldSlot;
    [SerializeField]
    private UIInventorySlot m_artifactSlot;
    [SerializeField]
    private UIInventorySlot m_armourSlot;
    [SerializeField]
    private UIInventorySlot m_helmSlot;
    [SerializeField]
    private UIInventorySlot m_ringSlot;
    [SerializeField]
    private UIInventorySlot m_modifierSlot;

    [SerializeField]
    private CardContainer m_contextContainer;
    [SerializeField]
    private CardContainer m_zoomContainer;

    [SerializeField]
    private Menu m_menu;

    [SerializeField]
    private Transition m_browserUITransition;
    [SerializeField]
    private UIInventoryBrowserButton m_browserLeftButton;
    [SerializeField]
    private UIInventoryBrowserButton m_browserRightButton;

    [SerializeField]
    private Transform m_slotsTransform;
    [SerializeField]
    private Transform m_slotsPositionTop;
    [SerializeField]
    private Transform m_slotsPositionCentre;

    [SerializeField]
    private UIInventoryContextState[] m_contextStates;

    [Header("Inventory Summaries")]
    [SerializeField]
    private InventoryCardSummary m_InventorySummaryPrefab;
    [SerializeField] private Transform m_InventorySummaryContainer;

    [SerializeField]
    private LightingPreset m_defaultLightingPreset;
    [SerializeField]
    private LightingPreset m_focusLightingPreset;

    #endregion

    #region Delegates

    public delegate void ContextStateDelegate(UIInventoryContextState a_state);

    #endregion

    #region Members

    /// <summary>
    /// Set in Awake. OnDestroy clears it only if it still points at the object being destroyed, so
    /// destroying an older copy does not wipe out a newer one.
    /// </summary>
    private static UIInventory m_instance;

    private CardContainer m_returnContainer;

    /// <summary>
    /// A value of -1 means no context state is active, and CurrentContextState then returns null.
    /// </summary>
    private int m_contextStateIndex = -1;
    private UIInventorySlot m_activeSlot;
    private Card m_inspectedCard;

    /// <summary>
    /// Invoked with the state that was just set. It can receive null if SetContextState is given a
    /// negative index.
    /// </summary>
    public ContextStateDelegate OnContextStateSet;
    public ContextStateDelegate OnContextStateRemoved;

    #endregion

    #region Public Properties

    public static UIInventory Instance
    {
        get { return m_instance; }
    }

    public UIInventoryStateMachine StateMachine
    {
        get { return m_stateMachine; }
    }

    public UIInventorySlot ActiveSlot
    {
        get { return m_activeSlot; }
        set { m_activeSlot = value; }
    }

    public Card InspectedCard
    {
        get { return m_inspectedCard; }
        set { m_inspectedCard = value; }
    }

    public UISelectableGroup SelectableGroup
    {
        get { return m_selectableGroup; }
    }

    public UISelectableGroup SlotSelectableGroup
    {
        get { return m_slotSelectableGroup; }
    }

    public UIInventorySlot ModifierSlot
    {
        get { return m_modifierSlot; }
    }

    public CardContainer ZoomContainer
    {
        get { return m_zoomContainer; }
    }

    public Menu Menu
    {
        get { return m_menu; }
    }

    public SelectionNavBar NavBar
    {
        get
        {
            return UI2D.Instance.InventoryNavBar;
        }
    }

    public Transition BrowserUITransition
    {
        get
        {
            return m_browserUITransition;
        }
    }

    public UIInventoryBrowserButton BrowserLeftButton
    {
        get
        {
            return m_browserLeftButton;
        }
    }

    public UIInventoryBrowserButton BrowserRightButton
    {
        get
        {
            return m_browserRightButton;
        }
    }

    public CardContainer ReturnContainer
    {
        get { return m_returnContainer; }
        set { m_returnContainer = value; }
    }

    public SimpleState ActiveState
    {
        get { return m_stateMachine.ActiveState; }
    }

    public InventoryCardSummary InventoryCardSummary {
        get { return m_InventorySummaryPrefab; }
    }

    public Transform InventoryCardContainer {
        get { return m_InventorySummaryContainer; }
    }

    public CardContainer ContextContainer
    {
        get { return m_contextContainer; }
    }

    public Transform SlotsTransform
    {
        get { return m_slotsTransform; }
    }

    public Transform SlotsPositionTop
    {
        get { return m_slotsPositionTop; }
    }

    public Transform SlotsPositionCentre
    {
        get { return m_slotsPositionCentre; }
    }

    public LightingPreset DefaultLightingPreset
    {
        get { return m_defaultLightingPreset; }
    }

    /// <summary>
    /// Yields seven slots in a fixed order, with the modifier slot last. The iterator is lazy, so
    /// the fields are read each time it is enumerated.
    /// </summary>
    public IEnumerable<UIInventorySlot> Slots
    {
        get
        {
            yield return m_weaponSlot;
            yield return m_shieldSlot;
            yield return m_artifactSlot;
            yield return m_armourSlot;
            yield return m_helmSlot;
            yield return m_ringSlot;
            yield return ModifierSlot;
        }
    }

    /// <summary>
    /// Yields nine containers: the seven slot containers in Slots order, then the context
    /// container, then the zoom container.
    /// </summary>
    public IEnumerable<CardContainer> Containers
    {
        get
        {
            foreach(UIInventorySlot slot in Slots)
            {
                yield return slot.Container;
            }
            yield return m_contextContainer;
            yield return m_zoomContainer;
        }
    }

    public UIInventoryContextState CurrentContextState
    {
        get
        {
            if(m_contextStateIndex >= 0)
            {
                return m_contextStates[m_contextStateIndex];
            }
            return null;
        }
    }

    /// <summary>
    /// This only looks up the state; it does not change the current index.
    /// </summary>
    public UIInventoryContextState NextContextState
    {
        get
        {
            int index = GetNextContextStateIndex();
            if(index >= 0)
            {
                return m_contextStates[index];
            }
            return null;
        }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        m_instance = this;
        // The state machine is initialised here so it is ready before Start pushes the first
        // state.
        m_stateMachine.Init(this);
    }

    private void OnDestroy()
    {
        if(m_instance == this)
        {
            m_instance = null;
        }
    }

    /*
     * Initialization
     */
    private void Start()
    {
        foreach (UIInventorySlot slot in Slots)
        {
            SlotSelectableGroup.Add(slot.Container.Selectable);

            // CheckDarken becomes one of the conditions each slot container uses to decide whether
            // a card is darkened.
            slot.Container.DarkenConditions.Add(CheckDarken);
        }

        // The inventory always starts in the closed state.
        StateMachine.Push<UIInventoryState_Closed>();
    }

    #endregion

    #region Private Methods

    /*
     * Darken
     */
    private bool CheckDarken(Card a_card)
    {
        // Returns true when the card should be darkened. An equipment card stays lit if it is
        // equipped or can be equipped, and modifier and utility cards are never darkened. For
        // example, an equipment card that is neither equipped nor equippable falls through both
        // checks and returns true, unless it is also a modifier or utility card.
        EquipmentCard equipmentCard = a_card as EquipmentCard;
        if(equipmentCard != null)
        {
            if(Inventory.IsEquipped(Player.Instance.InventoryData, equipmentCard))
            {
                return false;
            }
            if(Inventory.CanEquip(Player.Instance.InventoryData, equipmentCard))
            {
                return false;
            }
        }
        if (a_card is ModifierCard || a_card is UtilityCard)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Public Methods

    /*
     * Refresh
     */
    public void RefreshCardTemplates()
    {
        // Reapplies the darken rule to every card in every slot, for example after equipping
        // changes what can be equipped.
        foreach(UIInventorySlot slot in Slots)
        {
            slot.RefreshCardTemplates();
        }
    }

    /*
     * Equip
     */
    public void TryEquip(EquipmentCard a_equipmentCard, Action<bool> a_callback)
    {
        UISelection.BlockSelection(a_equipmentCard.Selectable);

        Inventory.Data inventoryData = Player.Instance.InventoryData;
        // There are three outcomes. An equippable card is equipped, after removing the occupant
        // first if needed. A card that can only be readied succeeds only if it is a shield, which
        // is recorded as the last shield. Anything else reports false.
        if(Inventory.CanEquip(inventoryData, a_equipmentCard))
        {
            // Rings skip the unequip step, so the currently equipped ring is not removed before
            // the new one is equipped.
            if(a_equipmentCard.EquipmentCategory != Equipment.EquipmentType.Ring)
            {
                EquipmentCard cardToUnequip = Inventory.GetEquippedCard(inventoryData, a_equipmentCard.EquipmentCategory);
                if(cardToUnequip != null)
                {
                    // This starts the chain: unequip, then reserve the old card in
                    // TryEquip_OnUnequip, then Equip, then Equip_OnUnreserve, which finally
                    // reports true.
                    PlayerEquipment.Unequip(cardToUnequip, false,
                                            (Card c, CardContainer cc) =>
                                            {
                                                TryEquip_OnUnequip(c as EquipmentCard, a_equipmentCard, a_callback);
                                            });
                }
                else
                {
                    Equip(a_equipmentCard, a_callback);
                }
            }
            else
            {
                Equip(a_equipmentCard, a_callback);
            }
        }
        else if(Inventory.CanReady(inventoryData, a_equipmentCard))
        {
            if(a_equipmentCard.EquipmentCategory == Equipment.EquipmentType.Shield)
            {
                Inventory.SetLastShield(inventoryData, a_equipmentCard.Equipment as ShieldRef, a_equipmentCard);

                // The ready and failure outcomes call back immediately. The equip outcomes call
                // back only from the end of the PlayerEquipment callback chain.
                a_callback(true);
            }
            else {
                a_callback(false);
            }
        }
        else
        {
            a_callback(false);
        }

        // This runs as soon as the chain has been started, not from inside its callbacks.
        RefreshCardTemplates();
    }

    private void TryEquip_OnUnequip(EquipmentCard a_cardToUnequip, EquipmentCard a_equipmentCard, Action<bool> a_callback)
    {
        PlayerEquipment.Reserve(a_cardToUnequip,
                                (Card c, CardContainer cc) =>
                                {
                                    Equip(a_equipmentCard, a_callback);
                                });
    }

    /// <summary>
    /// The equipped shield's container is read before the swap begins and passed through to
    /// PlayerEquipment.Equip. The equip effect fires before the card is unreserved.
    /// </summary>
    private void Equip(EquipmentCard a_equipmentCard, Action<bool> a_callback)
    {
        CardContainer shieldContainer = null;
        EquipmentCard shieldCard = Inventory.GetEquippedCard(Player.Instance.InventoryData, Equipment.EquipmentType.Shield);
        if(shieldCard != null)
        {
            shieldContainer = shieldCard.Container;
        }

        // Equip effects
        a_equipmentCard.TriggerEquipEffect();

        // Swap
        PlayerEquipment.Unreserve(a_equipmentCard, null,
                                  (Card c, CardContainer cc) =>
                                  {
                                      Equip_OnUnreserve(c as EquipmentCard, shieldContainer, a_callback);
                                  });
    }

    private void Equip_OnUnreserve(EquipmentCard a_equipmentCard, CardContainer a_shieldContainer, Action<bool> a_callback)
    {
        // The same shield container is passed for two parameters. The caller's callback always
        // receives true once the equip completes.
        PlayerEquipment.Equip(a_equipmentCard, null, a_shieldContainer, a_shieldContainer,
                              (Card c, CardContainer cc) =>
                              {
                                  a_callback(true);
                              });
    }

    /// <summary>
    /// Maps the six equipment types to their slots. Any other type throws
    /// ArgumentOutOfRangeException, including a type with no case here, so the modifier slot is not
    /// reachable through this method.
    /// </summary>
    public UIInventorySlot GetEquipmentSlot(Equipment.EquipmentType a_type)
    {
        UIInventorySlot slot = null;
        switch(a_type)
        {
            case Equipment.EquipmentType.Weapon:
                slot = m_weaponSlot;
                break;
            case Equipment.EquipmentType.Shield:
                slot = m_shieldSlot;
                break;
            case Equipment.EquipmentType.Armour:
                slot = m_armourSlot;
                break;
            case Equipment.EquipmentType.Helm:
                slot = m_helmSlot;
                break;
            case Equipment.EquipmentType.Artifact:
                slot = m_artifactSlot;
                break;
            case Equipment.EquipmentType.Ring:
                slot = m_ringSlot;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return slot;
    }

    /*
     * Buttons
     */
    public void RefreshBrowserButtons(int a_leftCounter, int a_rightCounter)
    {
        RefreshBrowserButton(BrowserLeftButton, a_leftCounter);
        RefreshBrowserButton(BrowserRightButton, a_rightCounter);
    }
    
    private void RefreshBrowserButton(UIInventoryBrowserButton a_button, int a_counter)
    {
        // A counter of zero or less hides the button, which also disables its collider. Only a
        // positive counter shows it and updates its label.
        if(a_counter > 0)
        {
            a_button.Show();
            a_button.Counter = a_counter;
        }
        else
        {
            a_button.Hide();
        }
    }

    /*
     * Context State
     */
    public void SetContextState(int a_index)
    {
        // The removed notification fires for the old state before the index changes, and the set
        // notification fires after. There is no check for the same index, so setting the current
        // index again fires both notifications.
        if(CurrentContextState != null && OnContextStateRemoved != null)
        {
            OnContextStateRemoved(CurrentContextState);
        }

        m_contextStateIndex = a_index;
        if(OnContextStateSet != null)
        {
            OnContextStateSet(CurrentContextState);
        }
    }

    public void SetNextContextState()
    {
        // If no context state can open, the current state is left unchanged.
        int index = GetNextContextStateIndex();
        if(index >= 0)
        {
            SetContextState(index);
        }
    }

    /// <summary>
    /// Returns the first context state in array order that can open, or -1 if none can.
    /// </summary>
    public int GetDefaultContextStateIndex()
    {
        for(int i = 0; i < m_contextStates.Length; ++i)
        {
            UIInventoryContextState nextState = m_contextStates[i];
            if(nextState.CanOpen)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetNextContextStateIndex()
    {
        // The search starts at the current index itself, so the current state is returned again if
        // it can still open. An index of -1 is treated as 0.
        for(int i = Mathf.Max(m_contextStateIndex, 0); i < m_contextStates.Length; ++i)
        {
            UIInventoryContextState nextState = m_contextStates[i];
            if(nextState.CanOpen)
            {
                return i;
            }
        }
            
        // The second loop wraps around to the states before the current one. For example, with
        // four states, index 2, and only state 0 able to open, the first loop checks 2 and 3, and
        // this loop returns 0. With index -1 this loop does not run.
        for(int i = 0; i < m_contextStateIndex; ++i)
        {
            UIInventoryContextState nextState = m_contextStates[i];
            if(nextState.CanOpen)
            {
                return i;
            }
        }
            
        return -1;
    }

    #endregion
}
