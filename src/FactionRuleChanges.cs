using System;
using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// Each faction has a line of rule change sessions. Applying a faction's next session equips new
/// instances of its rule changes on the player; a faction's session index (-1 before the first)
/// tells how far it has come in this challenge.
/// </summary>
public class FactionRuleChanges : MonoBehaviour
{
	[Serializable]
	public class Session
	{
		public RuleChangeLink[] RuleChanges = new RuleChangeLink[0];
	}

	[Serializable]
	public class FactionSessions
	{
		public CreatureType Faction;
		public List<Session> Sessions = new List<Session>();
	}

	private static FactionRuleChanges m_instance;
	public static FactionRuleChanges Instance { get { return m_instance; } }

	[SerializeField]
	private List<FactionSessions> m_factions = new List<FactionSessions>();

	private Dictionary<CreatureType, int> m_sessionIndices = new Dictionary<CreatureType, int>();

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	public int GetSessionIndex(CreatureType a_faction)
	{
		int index;
		return m_sessionIndices.TryGetValue(a_faction, out index) ? index : -1;
	}

	/// <summary>
	/// True while a_faction has a session after the one last applied.
	/// </summary>
	public bool CanApplyNextRuleChanges(CreatureType a_faction)
	{
		FactionSessions sessions = GetSessions(a_faction);
		return sessions != null && GetSessionIndex(a_faction) + 1 < sessions.Sessions.Count;
	}

	/// <summary>
	/// Equips the rule changes of a_faction's next session, if it has one, and moves on to it.
	/// </summary>
	public void ApplyNextRuleChanges(CreatureType a_faction)
	{
		if (!CanApplyNextRuleChanges(a_faction))
		{
			return;
		}

		int index = GetSessionIndex(a_faction) + 1;
		m_sessionIndices[a_faction] = index;

		Session session = GetSessions(a_faction).Sessions[index];
		for (int i = 0; i < session.RuleChanges.Length; i++)
		{
			RuleChange prefab = session.RuleChanges[i].Resolve();
			if (prefab != null)
			{
				PlayerRuleChanges.Equip(RuleChange.Create(prefab, null));
			}
		}
	}

	/// <summary>
	/// Starts every faction again before its first session.
	/// </summary>
	public void ResetData()
	{
		m_sessionIndices.Clear();
	}

	public List<FactionRuleChangeData> Save()
	{
		List<FactionRuleChangeData> data = new List<FactionRuleChangeData>();
		foreach (KeyValuePair<CreatureType, int> entry in m_sessionIndices)
		{
			data.Add(new FactionRuleChangeData { Faction = (int)entry.Key, SessionIndex = entry.Value });
		}
		return data;
	}

	public void Load(List<FactionRuleChangeData> a_data)
	{
		m_sessionIndices.Clear();
		for (int i = 0; i < a_data.Count; i++)
		{
			m_sessionIndices[(CreatureType)a_data[i].Faction] = a_data[i].SessionIndex;
		}
	}

	FactionSessions GetSessions(CreatureType a_faction)
	{
		for (int i = 0; i < m_factions.Count; i++)
		{
			if (m_factions[i].Faction == a_faction)
			{
				return m_factions[i];
			}
		}
		return null;
	}
}
