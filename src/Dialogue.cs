using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A menu on the Dialogue stack with a text and option buttons. Show makes one from a prefab and
/// pushes it (retrying each frame while the menus are busy); Close takes it off again, and the menu
/// manager destroys it once hidden. While open, its option group holds the selection; closing
/// gives the selection back to the group that had it. An option without an action of its own
/// closes the dialogue.
/// </summary>
public class Dialogue : Menu
{
    #region Serialized variables

    [SerializeField] private UIDialogue m_uiPrefab;
    [SerializeField] private StringLink m_text;
    [SerializeField] private UILabel m_textLabel;
    [SerializeField] private UISelectableGroup m_optionGroup;
    [SerializeField] private UISelectable[] m_options = new UISelectable[0];
    [SerializeField] private UILabel[] m_optionLabels = new UILabel[0];

    #endregion

    private bool m_waitingToPush;
    private bool m_closed;

    private UISelectableGroup m_previousGroup;
    private UISelectable m_previousHovered;
    private bool m_previousLocked;

    /// <summary>
    /// The content shown inside the dialogue, made as a child when the dialogue is.
    /// </summary>
    public UIDialogue UIPrefab
    {
        get { return m_uiPrefab; }
    }

    /// <summary>
    /// The dialogue's own text, as set on the prefab.
    /// </summary>
    public IStringLibraryReader Text
    {
        get { return m_text; }
    }

    public static Dialogue Show(Dialogue a_prefab)
    {
        Dialogue dialogue = Instantiate(a_prefab, MenuManager.Instance.transform);
        if (!MenuManager.Instance.Push(dialogue))
        {
            dialogue.m_waitingToPush = true;
            MenuManager.Instance.StartCoroutine(dialogue.PushWhenFree());
        }
        return dialogue;
    }

    /// <summary>
    /// True from Show until the dialogue has left its stack.
    /// </summary>
    public static bool IsOpen(Dialogue a_dialogue)
    {
        if (a_dialogue == null)
            return false;

        return a_dialogue.m_waitingToPush || MenuManager.Instance.GetStack(a_dialogue.Priority).Stack.Contains(a_dialogue);
    }

    private IEnumerator PushWhenFree()
    {
        while (!m_closed && !MenuManager.Instance.Push(this))
            yield return null;

        m_waitingToPush = false;
    }

    public void Close()
    {
        if (m_closed)
            return;

        m_closed = true;
        if (m_waitingToPush)
        {
            m_waitingToPush = false;
            Destroy(gameObject);
        }
        else
        {
            MenuManager.Instance.RemoveMenu(this);
        }
    }

    public void SetText(IStringLibraryReader a_text, params object[] a_parameters)
    {
        UIUtils.SetLabelText(m_textLabel, a_text, a_parameters);
    }

    public void SetOptionAction(int a_index, Action a_action)
    {
        m_options[a_index].SelectAction = s => a_action();
    }

    public void SetOptionLabel(int a_index, IStringLibraryReader a_label)
    {
        UIUtils.SetLabelText(m_optionLabels[a_index], a_label);
    }

    public override void Awake()
    {
        base.Awake();

        if (m_uiPrefab != null)
            Instantiate(m_uiPrefab, transform);

        if (m_text != null && m_textLabel != null)
            SetText(m_text);

        for (int i = 0; i < m_options.Length; ++i)
            m_options[i].SelectAction = s => Close();
    }

    public override void OnOpen(float delay, Menu a_fromMenu)
    {
        base.OnOpen(delay, a_fromMenu);

        if (m_optionGroup == null)
            return;

        UISelection selection = m_optionGroup.Selection;
        m_previousGroup = selection.SelectedGroup;
        m_previousHovered = selection.HoveredObject;
        m_previousLocked = selection.LockedGroup != null;

        UISelection.UnlockHoveredObject(m_optionGroup);
        UISelection.UnlockGroup(m_optionGroup);
        if (UISelection.TrySetGroup(m_optionGroup))
            UISelection.LockGroup(m_optionGroup);
    }

    public override void OnClose(float a_delay, Menu a_toMenu)
    {
        base.OnClose(a_delay, a_toMenu);

        if (m_optionGroup == null)
            return;

        UISelection.UnlockGroup(m_optionGroup);
        UISelection.BlockSelection(m_optionGroup);
        if (m_previousGroup != null && UISelection.TrySetGroup(m_previousGroup, m_previousHovered, m_previousHovered != null) && m_previousLocked)
            UISelection.LockGroup(m_previousGroup);
    }
}
