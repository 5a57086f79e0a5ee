using System;
using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Values to put into a nested encounter's blackboard before it runs: each entry writes its value
/// (read where its owner's graph lets its parameters read) into the variable it names.
/// </summary>
[Serializable]
public class BlackboardPrimer
{
	[Serializable]
	public class Entry
	{
		public string Name;
		public BBParameter<object> Value = new BBParameter<object>();
	}

	public List<Entry> m_entries = new List<Entry>();

	public void Apply(IBlackboard a_blackboard)
	{
		for (int i = 0; i < m_entries.Count; i++)
		{
			Entry entry = m_entries[i];
			a_blackboard.SetValue(entry.Name, entry.Value.value);
		}
	}
}
