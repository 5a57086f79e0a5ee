/*
 * Shows a one-item prompt built at runtime and waits for the player to confirm or cancel it.
 * Confirming blocks the prompt's group, writes the map's exit slot into the blackboard parameter
 * and runs the optional confirm task, and this action ends when that task finishes. Cancelling
 * blocks the group and ends at once. OnStop destroys the created object, so the selectable lives
 * only while the task runs.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Bespoke")]
[Name("Morton's Magic Door")]
public class MortonsMagicDoorTask : ActionTask, ITaskHolder
{
	private UISelectable m_selectable;

	[SerializeField]
	[HideInInspector]
	[RequiredField]
	public BBParameter<MapLayoutSlot> m_exitSlot;

	[SerializeField]
	[HideInInspector]
	public ActionTask m_confirmTask;

	[SerializeField]
	[HideInInspector]
	public StringLink m_title = new StringLink();

	[SerializeField]
	[HideInInspector]
	public StringLink m_select = new StringLink();

	[SerializeField]
	[HideInInspector]
	public StringLink m_cancel = new StringLink();

	protected override void OnExecute()
	{
		GameObject gameObject = new GameObject("Colbjorn Selectable");
		UISelectableGroup selectableGroup = gameObject.AddComponent<UISelectableGroup>();
		// The owner system must implement IStringLibraryOwner, because the cast result is
		// dereferenced directly.
		selectableGroup.ContextStringLibrary = (ownerSystem as IStringLibraryOwner).StringLibrary;
		selectableGroup.TitleContextText = m_title;
		selectableGroup.SelectContextText = m_select;
		selectableGroup.SelectAction = OnConfirmed;
		selectableGroup.CancelContextText = m_cancel;
		selectableGroup.CancelAction = OnCancelled;

		m_selectable = gameObject.AddComponent<UISelectable>();
		selectableGroup.Add(m_selectable);
		selectableGroup.DefaultSelectable = m_selectable;

		// The group is unlocked before it is made current, and it is locked along with the hovered
		// object only when TrySetGroup succeeds.
		UISelection.UnlockGroup(selectableGroup);

		if (UISelection.TrySetGroup(selectableGroup, true))
		{
			UISelection.LockGroup(selectableGroup, null);
			UISelection.LockHoveredObject(selectableGroup);
		}
	}

	protected override void OnStop()
	{
		base.OnStop();

		ObjectUtils.Destroy(m_selectable.gameObject);
		m_selectable = null;
	}

	private void OnConfirmed(UISelectable a_selectable)
	{
		UISelection.BlockSelection(m_selectable.Group);

		if (m_confirmTask != null)
		{
			// The exit slot is written before the confirm task runs, so that task can read it from
			// the blackboard.
			m_exitSlot.value = Map.Instance.MapLayout.ExitSlot;
			m_confirmTask.ExecuteAction(agent, OnConfirmTaskCompleted);
		}
		else
		{
			OnConfirmTaskCompleted(true);
		}
	}

	private void OnCancelled(UISelectable a_selectable)
	{
		UISelection.BlockSelection(m_selectable.Group);

		EndAction();
	}
	
	/// <summary>
	/// The confirm task's success flag is ignored; this action ends the same way either way.
	/// </summary>
	private void OnConfirmTaskCompleted(bool a_success)
	{
		EndAction();
	}

	public IEnumerable<NodeCanvas.Framework.Task> Tasks
	{
		get
		{
			if (m_confirmTask != null)
			{
				yield return m_confirmTask;
			}
		}
	}
}
