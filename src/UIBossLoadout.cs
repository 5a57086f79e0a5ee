using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen where the player picks the equipment taken into a boss battle: one slot per kind of
/// equipment, expanded one at a time to choose a card. Chosen cards go into the loadout container.
/// </summary>
public class UIBossLoadout : MonoBehaviour
{
    /// <summary>
    /// The slot that holds one kind of equipment.
    /// </summary>
    [Serializable]
    public class SlotEntry
    {
        public Equipment.EquipmentType Type;
        public UIInventorySlot Slot;
    }

    [SerializeField] private SlotEntry[] m_slots = new SlotEntry[0];
    [SerializeField] private CardContainer m_loadoutContainer;
    [SerializeField] private UISelectableGroup m_selectableGroup;
    [SerializeField] private SelectionNavBar m_navBar;
    [SerializeField] private UIBossLoadoutStateMachine m_stateMachine;
    [SerializeField] private Menu m_inspectMenu;
    [SerializeField] private CardInfoPanel m_inspectCardInfoPanel;
    [SerializeField] private CardContainerLayout m_zoomLayoutPrefab;

    public UIInventorySlot ActiveSlot { get; set; }

    public IEnumerable<UIInventorySlot> Slots
    {
        get
        {
            foreach (SlotEntry entry in m_slots)
                yield return entry.Slot;
        }
    }

    public IEnumerable<SlotEntry> SlotEntries
    {
        get { return m_slots; }
    }

    public UISelectableGroup SelectableGroup { get { return m_selectableGroup; } }
    public SelectionNavBar NavBar { get { return m_navBar; } }
    public UIBossLoadoutStateMachine StateMachine { get { return m_stateMachine; } }
    public Menu InspectMenu { get { return m_inspectMenu; } }
    public CardInfoPanel InspectCardInfoPanel { get { return m_inspectCardInfoPanel; } }
    public CardContainerLayout ZoomLayoutPrefab { get { return m_zoomLayoutPrefab; } }

    private void Awake()
    {
        m_stateMachine.Init(this);
    }

    private void OnEnable()
    {
        m_stateMachine.OnOpen();
        m_stateMachine.Push<UIBossLoadoutState_Category>();
    }

    /// <summary>
    /// Takes the card into the loadout; the callback tells whether it was newly taken.
    /// </summary>
    public void LoadoutEquipment(EquipmentCard a_card, Action<bool> a_callback)
    {
        if (a_card == null || m_loadoutContainer.Cards.Contains(a_card))
        {
            a_callback(false);
            return;
        }

        Card.Deal(a_card, m_loadoutContainer, (card, container) => a_callback(true));
    }
}
