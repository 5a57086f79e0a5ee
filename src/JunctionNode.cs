using System.Collections.Generic;
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;


/// <summary>
/// Output a connection index if a reference Primitive equals that index.
/// Connection index must be below a maxIndex, else it won't be checked.
/// This allows for easily making choices for a bunch connections but setting one or 
/// only a few be checked for performance (for example in sorting a ruler graph return where
/// only 3 encounter children cases are likely but maybe 100 encounters are present).
/// </summary>
[System.Serializable]
[Name("Junction")]
[Icon("Selector")]
public class JunctionNode : ConditionNode
{
	#region Data Members

	/// <summary>
	/// The index to assess
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_index = 0;

	/// <summary>
	/// The minimum index at which to start assessing conditions
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public int m_minIndex = 0;

	/// <summary>
	/// Index must be below this number else the connection won't be run through
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public int m_maxIndex = 50;

	/// <summary>
	/// List of conditions to use with our index evaluation
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public List<ConditionTask> m_conditions = new List<ConditionTask>();

	private GUIStyle m_junctionTextStyle;

	private int m_lastIndex = -1;

	#endregion

	#region Node Methods

	private GUIStyle JunctionTextStyle
	{
		get
		{
			if (m_junctionTextStyle == null)
			{
				// GUI.skin is usable only during OnGUI, so this style must first be read from GUI
				// code.
				m_junctionTextStyle = new GUIStyle(GUI.skin.GetStyle("label"));
				m_junctionTextStyle.alignment = TextAnchor.UpperCenter;
				m_junctionTextStyle.wordWrap = true;
			}
			return m_junctionTextStyle;
		}
	}

	public override string DebugValidate(GraphOwner a_encounterPrefab)
	{
		string problemStr = base.DebugValidate(a_encounterPrefab);

		int lastNum = m_conditions.Count;
		for (int i = 0; i < lastNum; i++)
		{
			if (m_conditions[i] == null && i < lastNum - 1)
			{
				break;
			}
			else if (m_conditions[i] != null && i == lastNum - 1)
			{
				break;
			}
		}

		return problemStr;
	}

	public override List<ConditionTask> Conditions
	{
		get { return m_conditions; }
	}

	public override void OnChildConnected(int a_index)
	{
		//Make sure to add also in the conditions
		if (m_conditions.Count < outConnections.Count)
		{
			// Keeps conditions index-aligned with connections.
			m_conditions.Insert(a_index, null);
		}
	}

	public override void OnChildDisconnected(int a_index)
	{
		//Make sure to remove also from the conditions
		m_conditions.RemoveAt(a_index);
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Node was entered, run conditions to determine next node, and continue tree on next node
	/// </summary>
	protected override void OnEnter(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
	{
		// Logging
		if (m_index != null && !m_index.isNone && !string.IsNullOrEmpty(m_index.name))
		{
			// The counter grows on entry and resets to 0 when the index falls outside
			// m_minIndex..m_maxIndex. Both bounds are inclusive, so a value equal to m_maxIndex
			// counts as in range.
			m_lastIndex = m_index.value;
			++ignoreChecked;
			if (m_lastIndex > m_maxIndex || m_lastIndex < m_minIndex)
			{
				ignoreChecked = 0;
			}
		}

		// A Failure status left by the base call stops the whole tree instead of continuing.
		base.OnEnter(a_agent, a_blackboard, a_nestedBlackboards);

		// Stop the encounter here if condition tasks are unfulfilled
		if (this.status == NodeCanvas.Status.Failure)
		{
			this.EncounterTree.Stop();
			return;
		}

		int index = this.GetOutConnectionIndex(a_agent, a_blackboard, a_nestedBlackboards);

		// Always marks Success and continues, even when the index is -1.
		OnConditionSuccess(index);
		
		// Logging
		if (m_index != null && !m_index.isNone && !string.IsNullOrEmpty(m_index.name))
		{
			if (m_lastIndex != m_index.value)
			{
				m_lastIndex = m_index.value;
			}
			// The decrement is clamped at zero. An in-range entry nets no change (3 to 4 to 3). An
			// out-of-range entry leaves 0, not -1.
			ignoreChecked = Mathf.Clamp(--ignoreChecked, 0, int.MaxValue);
		}
	}

	#endregion
}
