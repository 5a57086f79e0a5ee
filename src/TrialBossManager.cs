using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The monsters a trial's boss fight is made of. Each faction has boss variants, from the
/// easiest to the hardest, and support monsters; a harder trial gets a later variant and more
/// supports of the supporting faction.
/// </summary>
[Serializable]
public class TrialBossManager
{
	[Serializable]
	public class FactionMonsters
	{
		public CreatureType Faction;
		public List<MonsterCard> BossVariants = new List<MonsterCard>();
		public List<MonsterCard> Supports = new List<MonsterCard>();
	}

	[SerializeField]
	private List<FactionMonsters> m_factions = new List<FactionMonsters>();

	/// <summary>
	/// How many supports join the boss at each difficulty (the last entry serves any harder one),
	/// as the card manager's asset sets them.
	/// </summary>
	[SerializeField]
	private int[] m_supportCounts = new int[0];

	/// <summary>
	/// The boss of a_faction for a_difficulty (0 to Trial.MaxDifficulty, spread evenly over the
	/// variants), and its variant index; null when the faction has no boss.
	/// </summary>
	public MonsterCard GetBossCard(CreatureType a_faction, CreatureType a_support, int a_difficulty, out int a_variantIndex)
	{
		a_variantIndex = 0;
		FactionMonsters monsters = Find(a_faction);
		if (monsters == null || monsters.BossVariants.Count == 0)
		{
			return null;
		}

		int difficulty = Mathf.Clamp(a_difficulty, 0, Trial.MaxDifficulty);
		a_variantIndex = Mathf.Min(difficulty * monsters.BossVariants.Count / (Trial.MaxDifficulty + 1), monsters.BossVariants.Count - 1);
		return monsters.BossVariants[a_variantIndex];
	}

	/// <summary>
	/// Supports of a_support's faction for a_difficulty, picked at random; null when that faction
	/// has none.
	/// </summary>
	public List<MonsterCard> GetSupportCards(CreatureType a_faction, CreatureType a_support, int a_difficulty)
	{
		FactionMonsters monsters = Find(a_support);
		if (monsters == null || monsters.Supports.Count == 0 || m_supportCounts.Length == 0)
		{
			return null;
		}

		int count = m_supportCounts[Mathf.Clamp(a_difficulty, 0, m_supportCounts.Length - 1)];
		List<MonsterCard> supports = new List<MonsterCard>();
		for (int i = 0; i < count; i++)
		{
			supports.Add(monsters.Supports[UnityEngine.Random.Range(0, monsters.Supports.Count)]);
		}
		return supports;
	}

	/// <summary>
	/// The first faction entry that a_faction names; a value of several factions (the trial task
	/// may pick All) takes the first entry among them.
	/// </summary>
	FactionMonsters Find(CreatureType a_faction)
	{
		for (int i = 0; i < m_factions.Count; i++)
		{
			if ((m_factions[i].Faction & a_faction) != 0)
			{
				return m_factions[i];
			}
		}
		return null;
	}
}
