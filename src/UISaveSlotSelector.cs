using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The menu for picking a save slot. The chosen slot becomes the profile manager's save slot; a
/// cancel (when allowed) leaves it at -1. The callback runs either way once the menu is closing.
/// </summary>
[RequireComponent(typeof(Menu))]
public class UISaveSlotSelector : MonoBehaviour
{
    [SerializeField] private UISelectableGroup m_selectableGroup;
    [SerializeField] private UISelectable[] m_slotButtons = new UISelectable[0];
    [SerializeField] private UILabel[] m_slotLabels = new UILabel[0];
    [SerializeField] private StringLink m_emptySlotText;
    [SerializeField] private StringLink m_filledSlotText;

    private static UISaveSlotSelector m_instance;

    private Action m_callback;
    private bool m_mustChoose;

    public static UISaveSlotSelector Instance
    {
        get { return m_instance; }
    }

    private void Awake()
    {
        m_instance = this;
        for (int i = 0; i < m_slotButtons.Length; ++i)
        {
            int slot = i;
            m_slotButtons[i].SelectAction = s => Choose(slot);
        }
        m_selectableGroup.CancelAction = s => Cancel();
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    /// <summary>
    /// Labels each slot as empty or in use, from the profile collection; with no collection yet
    /// (a new machine) every slot is empty.
    /// </summary>
    public void Init()
    {
        Fentera.Data.ProfileCollectionData collection = ProfileManager.Instance.ProfileCollection;
        for (int index = 0; index < m_slotLabels.Length; ++index)
        {
            bool filled = collection != null && index < collection.Slots.Count && collection.Slots[index].ProfileData != null;
            UIUtils.SetLabelText(m_slotLabels[index], filled ? m_filledSlotText : m_emptySlotText, index + 1);
        }
    }

    /// <summary>
    /// Opens the selector; a_mustChoose leaves no way out but picking a slot.
    /// </summary>
    public void ChooseSlot(Action a_callback, bool a_mustChoose)
    {
        m_callback = a_callback;
        m_mustChoose = a_mustChoose;
        StartCoroutine(Open());
    }

    private IEnumerator Open()
    {
        Menu menu = GetComponent<Menu>();
        while (!MenuManager.Instance.Push(menu))
            yield return null;

        while (MenuManager.Instance.IsTransitioning)
            yield return null;

        UISelection.UnlockGroup(m_selectableGroup);
        if (UISelection.TrySetGroup(m_selectableGroup))
            UISelection.LockGroup(m_selectableGroup);
    }

    private void Choose(int a_slot)
    {
        ProfileManager.Instance.SaveSlot = a_slot;
        StartCoroutine(Close());
    }

    private void Cancel()
    {
        if (m_mustChoose)
            return;

        ProfileManager.Instance.SaveSlot = -1;
        StartCoroutine(Close());
    }

    private IEnumerator Close()
    {
        UISelection.UnlockGroup(m_selectableGroup);
        UISelection.BlockSelection(m_selectableGroup);

        Menu menu = GetComponent<Menu>();
        while (!MenuManager.Instance.Pop(menu.Priority))
            yield return null;

        Action callback = m_callback;
        m_callback = null;
        if (callback != null)
            callback();
    }
}
