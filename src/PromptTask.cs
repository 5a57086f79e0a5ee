/*
 * Shows a modal dialogue whose option 0 confirms and option 1 cancels. Either choice closes the
 * dialogue and runs the matching nested action with this task's agent and blackboards. If that
 * action is not set, the task ends with success at once. OnStop closes the dialogue only if it is
 * still open; after a choice m_dialogue is null and OnStop does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Prompt")]
[Category("Prompts")]
public class PromptTask : ActionTask, ITaskHolder
{
    [SerializeField, HideInInspector, IncludeParseVariables]
    public VariableString m_text = new VariableString();
    [SerializeField, HideInInspector]
    public StringLink m_confirmText;
    [SerializeField, HideInInspector]
    public ActionTask m_confirmAction;
    [SerializeField, HideInInspector]
    public StringLink m_cancelText;
    [SerializeField, HideInInspector]
    public ActionTask m_cancelAction;

    private Dialogue m_dialogue;

    public ActionTask ConfirmAction
    {
        get
        {
            return m_confirmAction;
        }
    }

    public ActionTask CancelAction
    {
        get
        {
            return m_cancelAction;
        }
    }

    /// <summary>
    /// Uses GlobalStringLibrary when the owner system does not supply a string library.
    /// </summary>
    private StringLibrary StringLibrary
    {
        get
        {
            IStringLibraryOwner owner = ownerSystem as IStringLibraryOwner;
            return owner == null ? GlobalStringLibrary.Instance : owner.StringLibrary;
        }
    }

    protected override void OnExecute()
    {
        m_dialogue = Dialogue.Show(MenuManager.Instance.EncounterPromptDialoguePrefab);
        m_dialogue.SetText(m_text);

        // The option indices fix the roles: 0 is Confirm and 1 is Cancel, each with its matching
        // label.
        m_dialogue.SetOptionAction(0, Confirm);
        m_dialogue.SetOptionLabel(0, m_confirmText);
        m_dialogue.SetOptionAction(1, Cancel);
        m_dialogue.SetOptionLabel(1, m_cancelText);
    }

    protected override void OnStop()
    {
        if (m_dialogue != null)
        {
            m_dialogue.Close();
            m_dialogue = null;
        }
    }

    private void Confirm()
    {
        // Clearing the field before the nested action starts keeps OnStop from closing the same
        // dialogue a second time.
        m_dialogue.Close();
        m_dialogue = null;

        if (m_confirmAction != null)
        {
            // Passing the blackboard and nested blackboards lets the nested action read the same
            // variables; its result comes back through OnActionComplete.
            m_confirmAction.ExecuteAction(agent, blackboard, nestedBlackboards, OnActionComplete);
        }
        else
        {
            OnActionComplete(true);
        }
    }

    private void Cancel()
    {
        m_dialogue.Close();
        m_dialogue = null;

        if (m_cancelAction != null)
        {
            m_cancelAction.ExecuteAction(agent, blackboard, nestedBlackboards, OnActionComplete);
        }
        else
        {
            OnActionComplete(true);
        }
    }

    /// <summary>
    /// The single exit for both choices; it ends this task with the nested action's result, or true
    /// when there was none.
    /// </summary>
    private void OnActionComplete(bool a_success)
    {
        EndAction(a_success);
    }

    /// <summary>
    /// Yields the confirm action's tasks first, then the cancel action's, and skips null actions.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            if (m_confirmAction != null)
            {
                foreach (Task task in m_confirmAction.Tasks)
                {
                    yield return task;
                }
            }

            if (m_cancelAction != null)
            {
                foreach (Task task in m_cancelAction.Tasks)
                {
                    yield return task;
                }
            }
        }
    }
}
