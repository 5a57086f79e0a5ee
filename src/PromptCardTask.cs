/*
 * Shows a prompt on the card itself and ends once the player picks an option and any follow-up
 * action has finished. OnExecute builds a temporary selectable group, makes it the current locked
 * UI selection, binds an F3 nav-bar button and pushes a focus highlight on the card. The group's
 * callback leads to OnCardConfirm and the F3 button leads to OnCardCancel. Each handler clears the
 * prompt UI, pops the highlight, then runs its nested action or finishes at once, and OnChoiceMade
 * ends this task. m_choicePending tells OnStop whether the UI is still live and needs undoing
 * before the temporary object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Prompt Card")]
[Category("Prompts")]
public class PromptCardTask : ActionTaskCard, ITaskHolder
{
    /// <summary>
    /// All three texts are VariableStrings parsed with blackboard variables; they are handed to the
    /// UI as they are.
    /// </summary>
    [SerializeField, HideInInspector, IncludeParseVariables]
    public VariableString m_promptText = new VariableString();
    [SerializeField, HideInInspector, IncludeParseVariables]
    public VariableString m_confirmText = new VariableString();
    [SerializeField, HideInInspector, IncludeParseVariables]
    public VariableString m_cancelText = new VariableString();
    /// <summary>
    /// Optional follow-up actions; a null one makes its choice end the task with success at once.
    /// </summary>
    [SerializeField, HideInInspector]
    public ActionTask m_confirmTask;
    [SerializeField, HideInInspector]
    public ActionTask m_cancelTask;

    /// <summary>
    /// Selectable on the temporary object built in OnExecute; OnStop reaches the group through it
    /// and then destroys that object.
    /// </summary>
    private UISelectable m_selectable;
    /// <summary>
    /// Set at the end of OnExecute and cleared by whichever choice handler runs first, so OnStop
    /// clears the button, unlocks the selection and pops the highlight only when no choice was
    /// made.
    /// </summary>
    private bool m_choicePending;

    public ActionTask ConfirmAction
    {
        get
        {
            return m_confirmTask;
        }
    }

    public ActionTask CancelAction
    {
        get
        {
            return m_cancelTask;
        }
    }

    protected override void OnExecute()
    {
        GameObject go = new GameObject("Prompt Card Selectable");

        UISelectableGroup group = go.AddComponent<UISelectableGroup>();
        // The group and the F3 button share the owner's string library, so every prompt text
        // resolves against the same library.
        group.ContextStringLibrary = (ownerSystem as IStringLibraryOwner).StringLibrary;
        group.TitleContextText = m_promptText;
        group.CancelContextText = m_confirmText;
        group.CancelAction = OnCardConfirm;

        m_selectable = go.AddComponent<UISelectable>();
        group.Add(m_selectable);
        group.DefaultSelectable = m_selectable;

        // Earlier locks on the group are released before it is made current, and the lock is taken
        // again only if TrySetGroup succeeds.
        UISelection.UnlockHoveredObject(group);
        UISelection.UnlockGroup(group);
        if (UISelection.TrySetGroup(group, true))
        {
            UISelection.LockGroup(group, null);
            UISelection.LockHoveredObject(group);
        }

        SelectionNavBar navBar = UI2D.Instance.PrimaryNavBar;
        NavBarButton.Data navData = new NavBarButton.Data()
        {
            Action = OnCardCancel,
            Text = m_cancelText,
            StringLibrary = group.ContextStringLibrary,
        };

        navBar.SetF3Button(navData);

        // This push is matched by exactly one pop, either in a choice handler or in OnStop while
        // the choice is still pending.
        Card.PushHighlight(Card.HighlightType.Focus);
        m_choicePending = true;
    }

    protected override void OnStop()
    {
        base.OnStop();

        if (m_choicePending)
        {
            m_choicePending = false;
            UI2D.Instance.PrimaryNavBar.ClearF3Button();
            UISelectableGroup group = m_selectable.GetComponent<UISelectableGroup>();
            UISelection.UnlockHoveredObject(group);
            UISelection.UnlockGroup(group);
            Card.PopHighlight(false);
        }

        ObjectUtils.Destroy(m_selectable.gameObject);
        m_selectable = null;
    }

    private void OnCardConfirm(UISelectable a_selectable)
    {
        m_choicePending = false;
        SelectionNavBar navBar = UI2D.Instance.PrimaryNavBar;
        navBar.ClearF3Button();

        UISelection.BlockSelection(a_selectable);

        Card.PopHighlight(false);

        // The nested action reports back through OnChoiceMade, so this task ends with that
        // action's success value.
        if (m_confirmTask != null)
        {
            m_confirmTask.ExecuteAction(agent, OnChoiceMade);
        }
        else
        {
            OnChoiceMade(true);
        }
    }

    /// <summary>
    /// Mirrors OnCardConfirm but is reached from the F3 button and runs m_cancelTask; with no
    /// cancel task the result is still success, not failure.
    /// </summary>
    private void OnCardCancel(UISelectable a_selectable)
    {
        m_choicePending = false;
        SelectionNavBar navBar = UI2D.Instance.PrimaryNavBar;
        navBar.ClearF3Button();

        UISelection.BlockSelection(a_selectable);

        Card.PopHighlight(false);

        if(m_cancelTask != null)
        {
            m_cancelTask.ExecuteAction(agent, OnChoiceMade);
        }
        else
        {
            OnChoiceMade(true);
        }
    }

    private void OnChoiceMade(bool a_success)
    {
        EndAction(a_success);
    }

    /// <summary>
    /// Yields the nested tasks of the confirm action first, then those of the cancel action, and
    /// skips any action that is null.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            if (m_confirmTask != null)
            {
                foreach (Task task in m_confirmTask.Tasks)
                {
                    yield return task;
                }
            }

            if (m_cancelTask != null)
            {
                foreach (Task task in m_cancelTask.Tasks)
                {
                    yield return task;
                }
            }
        }
    }
}
