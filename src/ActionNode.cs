using UnityEngine;
using System.Collections;
using ParadoxNotion.Design;
using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Execute an ActionTask
/// </summary>
[Name("Action")]
[Icon("Action")]
public class ActionNode : JunctionNode, ITaskAssignable<ActionTask>
{
	#region Public Properties

	public Task task
	{
		get { return Action; }
		set { Action = (ActionTask)value; }
	}

	/// <summary>
	/// Accessor for the action task
	/// </summary>
	public ActionTask Action
	{
		get { return m_action; }
		set { m_action = value; }
	}

	#endregion

	#region Data Members

	/// <summary>
	/// The instance action to be conducted on the next encounter node visit
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public ActionTask m_action;

	#endregion

	#region Private Properties

	private List<KeyValuePair<Texture2D, Color>> m_keywordIcons = new List<KeyValuePair<Texture2D, Color>>();

	/// <summary>
	/// The icon textures related to the ActionTask's keywords
	/// </summary>
	private List<KeyValuePair<Texture2D, Color>> KeywordIcons
	{
		get
		{
			// Rebuilt on every read and the field replaced, so a list taken from an earlier read
			// is not updated.
			m_keywordIcons = new List<KeyValuePair<Texture2D, Color>>();
			if (m_action != null)
			{
				var actionList = m_action as ActionList;
				if (actionList != null)
				{
					foreach (var actionTask in actionList.actions)
					{
						LoadKeywordIcons(actionTask, m_keywordIcons);
					}
				}
				else
				{
					LoadKeywordIcons(m_action, m_keywordIcons);
				}
			}
			
			return m_keywordIcons;
		}
	}

	/// <summary>
	/// The icon textures related to the ActionTask and its keywords
	/// </summary>
	private List<KeyValuePair<Texture2D, Color>> TaskIcons
	{
		get
		{
			// Yields null, not an empty list, when there is no action.
			List<KeyValuePair<Texture2D, Color>> modifierIcons = null;
			
			if (Action != null)
			{
				modifierIcons = LoadTaskIcons(Action);
			}
			
			return modifierIcons;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// A missing action fails the node at once. The junction logic in the base OnEnter runs only
	/// from OnComplete, so the branch is chosen after the action reports back.
	/// </summary>
	protected override void OnEnter(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		if (Action == null)
		{
			this.status = NodeCanvas.Status.Failure;
		}
		else
		{
			// Set before ExecuteAction so the completion callback's Success or Failure, whenever
			// it fires, is never overwritten by Running.
			this.status = NodeCanvas.Status.Running;

			Action.ExecuteAction(a_agent, a_blackboard, a_nestedBlackboards, (success) =>
			{
				this.OnComplete(success, a_agent, a_blackboard, a_nestedBlackboards);
			});
		}
	}

	/// <summary>
	/// Static utility method for accessing the node's action tasks of type T
	/// </summary>
	static public IEnumerable<T> GetActionsOfType<T>(ActionNode a_actionNode) where T : ActionTask
	{
		// Single action
		var firstAction = a_actionNode.Action as T;
		// If T also matches ActionList, the list itself is yielded before its matching children.
		if (firstAction != null)
		{
			yield return firstAction;
		}

		// Action list
		var actionList = a_actionNode.Action as ActionList;
		if (actionList != null)
		{
			foreach (var action in actionList.actions)
			{
				var nextAction = action as T;
				if (nextAction != null)
				{
					yield return nextAction;
				}
			}
		}
	}

	/// <summary>
	/// Returns the running task of type T inside the ActionNode if found
	/// </summary>
	public T GetRunningTask<T>() where T : ActionTask
	{
		// Single action
		var indicatorAction = this.Action as T;
		// Only tasks with isRunning set are returned. The top-level action is checked before list
		// children, and the first match wins.
		if (indicatorAction != null && indicatorAction.isRunning)
		{
			return indicatorAction;
		}

		// Action list
		var actionList = this.Action as ActionList;
		if (actionList != null)
		{
			foreach (var action in actionList.actions)
			{
				indicatorAction = action as T;
				if (indicatorAction != null && indicatorAction.isRunning)
				{
					return indicatorAction;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Loads all texture icons from ActionTask
	/// </summary>
	static public List<KeyValuePair<Texture2D, Color>> LoadTaskIcons(ActionTask a_actionTask)
	{
		var iconList = new List<KeyValuePair<Texture2D, Color>>();

		if (a_actionTask != null)
		{
			var iconNames = new List<string>(a_actionTask.IconNames).ToArray();
			for (int i = 0; i < iconNames.Length; i++)
			{
				string currIconName = iconNames[i];
				// A texture that fails to load is still added, so the result always has one entry
				// per icon name.
				var iconTex = Resources.Load<Texture2D>(currIconName);
				iconList.Add(new KeyValuePair<Texture2D, Color>(iconTex, Color.white));
			}
		}

		return iconList;
	}

	/// <summary>
	/// Loads the keyword icons and adds them to the input list
	/// </summary>
	private void LoadKeywordIcons(ActionTask a_actionTask, List<KeyValuePair<Texture2D, Color>> a_icons)
	{
		var keywordOwner = a_actionTask as IKeywordOwner;
		if (keywordOwner != null)
		{
			// Distinct keywords give at most one icon each. Keywords without data are skipped.
			var keywords = Keywords.GetDistinctKeywords(keywordOwner);
			foreach (var key in keywords)
			{
				var keywordData = Keywords.GetData(key);
				if (keywordData != null)
				{
					var iconTex = Resources.Load<Texture2D>(keywordData.EditorIcon);
					a_icons.Add(new KeyValuePair<Texture2D, Color>(iconTex, keywordData.EditorIconColour));
				}
			}
		}
	}
	#endregion

	#region Private Methods

	/// <summary>
	/// Called when ActionTask finishes or fails to execute
	/// </summary>
	private void OnComplete(bool a_success, Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		// Status must be set before the base call. JunctionNode.OnEnter stops the encounter tree
		// when it still reads Failure after its own base call, so a failed action halts the
		// encounter instead of taking a branch.
		this.status = a_success ? NodeCanvas.Status.Success : NodeCanvas.Status.Failure;
		base.OnEnter(a_agent, a_blackboard, a_nestedBlackboards);
	}

	#endregion

	#region Other

	protected override void OnPause()
	{
		if (Action != null)
		{
			Action.PauseAction();
		}
	}
	#endregion

	public override string DebugValidate(GraphOwner a_encounterPrefab)
	{
		string problemStr = base.DebugValidate(a_encounterPrefab);

		if (m_action != null)
		{
			string problemStr2 = m_action.StringBBValidate(a_encounterPrefab);
			if (!string.IsNullOrEmpty(problemStr2))
			{
				problemStr += " " + this.ToString() + " ID: " + ID + " " + problemStr2;
			}
		}

		return problemStr;
	}
}
