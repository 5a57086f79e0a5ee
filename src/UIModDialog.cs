using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The mods menu of the start screen: play with mods on a save slot, or close. Opened for a given
/// slot it makes that the save slot.
/// </summary>
[RequireComponent(typeof(Menu))]
public class UIModDialog : MonoBehaviour
{
    [SerializeField] private UISelectableGroup m_selectableGroup;
    [SerializeField] private UISelectable m_playButton;
    [SerializeField] private UISelectable m_closeButton;

    private static UIModDialog m_instance;

    private Action m_onClose;
    private Action m_onPlay;

    public static UIModDialog Instance
    {
        get { return m_instance; }
    }

    private void Awake()
    {
        m_instance = this;
        // Play, close and cancel all go through Close; only the callback differs, and cancel acts
        // as close.
        m_playButton.SelectAction = s => StartCoroutine(Close(m_onPlay));
        m_closeButton.SelectAction = s => StartCoroutine(Close(m_onClose));
        m_selectableGroup.CancelAction = s => StartCoroutine(Close(m_onClose));
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    public void Display(Action a_onClose, Action a_onPlay, int a_specificSlot)
    {
        m_onClose = a_onClose;
        m_onPlay = a_onPlay;
        // A negative slot leaves the current save slot unchanged.
        if (a_specificSlot >= 0)
            ProfileManager.Instance.SaveSlot = a_specificSlot;

        StartCoroutine(Open());
    }

    private IEnumerator Open()
    {
        Menu menu = GetComponent<Menu>();
        // Push is retried each frame until it succeeds.
        while (!MenuManager.Instance.Push(menu))
            yield return null;

        while (MenuManager.Instance.IsTransitioning)
            yield return null;

        UISelection.UnlockGroup(m_selectableGroup);
        // The group is locked only if it actually became the selection's group.
        if (UISelection.TrySetGroup(m_selectableGroup))
            UISelection.LockGroup(m_selectableGroup);
    }

    private IEnumerator Close(Action a_then)
    {
        // Selection on the group is blocked before waiting for the pop, so it takes no more input
        // while the menu closes.
        UISelection.UnlockGroup(m_selectableGroup);
        UISelection.BlockSelection(m_selectableGroup);

        Menu menu = GetComponent<Menu>();
        while (!MenuManager.Instance.Pop(menu.Priority))
            yield return null;

        // The callback runs only after the menu has been popped.
        if (a_then != null)
            a_then();
    }
}
