/*
 * Runs one nested action task on each item of a blackboard list in turn, passing each item as the
 * nested task's agent. OnExecute snapshots the list and hooks a completion callback. Each time the
 * nested task ends, OnTaskEndAction moves to the next item or finishes. DoEndAction unhooks the
 * callback, resets the nested task and ends this task.
 */
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard/Lists"), Description("Use ListAction to do an action on every item in a list")]
public class ListAction<T> : ActionTask, ITaskHolder where T : class
{
	[SerializeField, HideInInspector]
	public ActionTask<T> m_actionTask;

	private List<T> _list;
	private int _currentIndex;

	[SerializeField, HideInInspector]
	public BBParameter<List<T>> m_items = new BBParameter<List<T>>();
	public List<T> Items { set { m_items = value; } }

	[SerializeField, HideInInspector]
	public bool m_clearList = true;

    public ActionTask<T> ActionTask { set { m_actionTask = value; } }

    protected override string info
	{
		get
		{
			if (m_actionTask == null)
			{
				return string.Format("Run nothing on\n{0}", m_items);
			}

			string taskStatusTag = string.Empty;
			if (m_actionTask.isActive)
			{
				if (m_actionTask.isPaused)
				{
					taskStatusTag = "<b>||</b> ";
				}
				else if (m_actionTask.isRunning)
				{
					taskStatusTag = "► ";
				}
			}
			return string.Format("Run {0} on\n{1}\n{2}", m_actionTask, m_items, taskStatusTag);
		}
	}
	public override IEnumerable<string> IconNames
	{
		get
		{
			yield return "task_list";
			yield return "task_do_for_each";
		}
	}

	protected override void OnExecute()
	{
		if (m_items.value == null || m_items.value.Count == 0 || m_actionTask == null)
		{
			DoEndAction(true);
			return;
		}

		// Iterating over a copy means clearing or changing the bound list doesn't shift the items
		// still to be run.
		_list = new List<T>(m_items.value);
		_currentIndex = 0;

		m_actionTask.OnEndAction = OnTaskEndAction;
		DoTaskAction();
	}

	private void OnTaskEndAction(bool? success)
	{
		// A null or false result stops the whole run as a failure, and only true moves on. With
		// three items, the third true result makes the index 3 and ends with success.
		if (!success.HasValue || (success.Value == false && success.HasValue))
		{
			DoEndAction(false);
			return;
		}

		_currentIndex++;
		if (_currentIndex >= _list.Count)
		{
			DoEndAction(true);
			return;
		}

		DoTaskAction();
	}

	private void DoTaskAction()
	{
		m_actionTask.ResetStatus();
		// A Failure returned directly by ExecuteAction ends the run here; otherwise the run goes
		// on through the callback.
		Status status = m_actionTask.ExecuteAction(Agent.Make(_list[_currentIndex]), blackboard, nestedBlackboards);
		if (status == Status.Failure)
		{
			DoEndAction(false);
			return;
		}
	}

	private void DoEndAction(bool success)
	{
		// When m_clearList is set, the bound source list is emptied on every end, whether the run
		// succeeded or failed.
		if (m_clearList && m_items.value != null)
		{
			m_items.value.Clear();
		}

		if (m_actionTask != null)
		{
			m_actionTask.OnEndAction = null;
			m_actionTask.ResetStatus();
		}
		_currentIndex = 0;
		EndAction(success);
	}

	public IEnumerable<Task> Tasks
	{
		get { yield return m_actionTask; }
	}
}
