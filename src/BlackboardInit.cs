using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Starting values for the blackboard beside it: each entry writes its value (which may itself
/// be read from a variable) into the variable it names. A card applies it last when its
/// blackboard is made or reset.
/// </summary>
public class BlackboardInit : MonoBehaviour
{
	[Serializable]
	public class Entry
	{
		public string Name;
		public BBParameter<object> Value = new BBParameter<object>();
	}

	[SerializeField]
	private List<Entry> m_entries = new List<Entry>();

	/// <summary>
	/// Lets the entries' values read the variables of the blackboard beside this.
	/// </summary>
	public void UpdateBBFields()
	{
		IBlackboard blackboard = GetComponent<IBlackboard>();
		for (int i = 0; i < m_entries.Count; i++)
		{
			foreach (BBParameter parameter in BBParameterEnumerator.GetParameters(m_entries[i]))
			{
				parameter.bb = blackboard;
			}
		}
	}

	public void Apply()
	{
		IBlackboard blackboard = GetComponent<IBlackboard>();
		for (int i = 0; i < m_entries.Count; i++)
		{
			Entry entry = m_entries[i];
			blackboard.SetValue(entry.Name, entry.Value.value);
		}
	}
}
