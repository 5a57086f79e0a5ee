using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// An encounter tree node that shows a page: entering it tells the listeners, and the tree goes
/// on along the connection of the option the player chooses on the page.
/// </summary>
public class PageNode : ETNode
{
	[SerializeField]
	private Page m_page = new Page();

	/// <summary>
	/// Unique within the tree; -1 until the tree gives it one.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private int m_pageNodeId = -1;

	public event Action<EncounterTree, PageNode> OnEntered;

	public Page Page { get { return m_page; } }

	public int PageNodeId
	{
		get { return m_pageNodeId; }
		set { m_pageNodeId = value; }
	}

	protected override void OnEnter(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		status = NodeCanvas.Status.Running;
		m_page.OnExecuteOption = OnOptionChosen;

		if (OnEntered != null)
		{
			OnEntered(EncounterTree, this);
		}
	}

	void OnOptionChosen(int a_index)
	{
		m_page.OnExecuteOption = null;
		status = NodeCanvas.Status.Success;
		EncounterTree.Continue(a_index);
	}

	protected override void OnExit()
	{
		m_page.OnExecuteOption = null;
	}
}
