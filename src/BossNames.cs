using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The names of the trial bosses: for each creature type, a list of name groups (one per boss
/// variant), each with a short and a long name.
/// </summary>
public class BossNames : MonoBehaviour
{
	[Serializable]
	public class NameGroup
	{
		public StringLink ShortName = new StringLink();
		public StringLink LongName = new StringLink();
	}

	[Serializable]
	public class CreatureNames
	{
		public CreatureType CreatureType;
		public List<NameGroup> Groups = new List<NameGroup>();
	}

	private static BossNames m_instance;
	public static BossNames Instance { get { return m_instance; } }

	[SerializeField]
	private List<CreatureNames> m_creatureNames = new List<CreatureNames>();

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

	/// <summary>
	/// The names of group a_groupIndex of a_creatureType (the index wraps round the groups);
	/// null names when the creature type has none.
	/// </summary>
	public void GetCreatureName(CreatureType a_creatureType, int a_groupIndex, out StringLink a_shortName, out StringLink a_longName)
	{
		a_shortName = null;
		a_longName = null;

		for (int i = 0; i < m_creatureNames.Count; i++)
		{
			CreatureNames names = m_creatureNames[i];
			if (names.CreatureType == a_creatureType && names.Groups.Count > 0)
			{
				int index = ((a_groupIndex % names.Groups.Count) + names.Groups.Count) % names.Groups.Count;
				a_shortName = names.Groups[index].ShortName;
				a_longName = names.Groups[index].LongName;
				return;
			}
		}
	}
}
