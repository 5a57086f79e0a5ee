using System;
using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// A line of objectives (a challenge's goals, or a trial's single goal) of which one at a time is
/// current. Index -1 means no objective is current. Each objective keeps its own state.
/// </summary>
[Serializable]
public class ObjectiveChannel
{
	[Serializable]
	public class Objective
	{
		public enum StateType
		{
			InProgress,
			Complete,
			Failed,
		}

		[SerializeField]
		private StringLink m_singleText = new StringLink();

		private StateType m_state;

		/// <summary>
		/// The objective's text.
		/// </summary>
		public StringLink SingleText { get { return m_singleText; } }

		public StateType State { get { return m_state; } }

		public void SetState(StateType a_state)
		{
			m_state = a_state;
		}
	}

	[SerializeField]
	private List<Objective> m_objectives = new List<Objective> { new Objective() };

	private int m_index = -1;

	private StringLibrary m_stringLibrary;

	public List<Objective> Objectives { get { return m_objectives; } }

	public int Index { get { return m_index; } }

	/// <summary>
	/// The objective at Index, or null when none is current.
	/// </summary>
	public Objective CurrentObjective
	{
		get { return (m_index >= 0 && m_index < m_objectives.Count) ? m_objectives[m_index] : null; }
	}

	/// <summary>
	/// The library the objectives' texts are read from.
	/// </summary>
	public StringLibrary StringLibrary
	{
		get { return m_stringLibrary; }
		set { m_stringLibrary = value; }
	}

	public void SetIndex(int a_index)
	{
		m_index = a_index;
	}

	public ObjectiveChannelData Save()
	{
		ObjectiveChannelData data = new ObjectiveChannelData();
		data.Index = m_index;
		for (int i = 0; i < m_objectives.Count; i++)
		{
			data.ObjectiveStates.Add((int)m_objectives[i].State);
		}
		return data;
	}

	/// <summary>
	/// Restores the index and, objective by objective, the states that were saved.
	/// </summary>
	public void Load(ObjectiveChannelData a_data)
	{
		m_index = a_data.Index;
		for (int i = 0; i < m_objectives.Count && i < a_data.ObjectiveStates.Count; i++)
		{
			m_objectives[i].SetState((Objective.StateType)a_data.ObjectiveStates[i]);
		}
	}
}
