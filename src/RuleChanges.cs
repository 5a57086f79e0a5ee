using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's rule changes in combat. The player keeps the equipped rule changes in Data;
/// CreateRuleChanges makes each one's modifier under this object for the fight.
/// </summary>
public class RuleChanges : MonoBehaviour
{
	[Serializable]
	public class Data
	{
		public List<RuleChange> RuleChanges = new List<RuleChange>();
	}

	/// <summary>
	/// Rule changes without a modifier are skipped. Each modifier is owned by its rule change.
	/// </summary>
	public void CreateRuleChanges()
	{
		List<RuleChange> ruleChanges = Player.Instance.RuleChangesData.RuleChanges;
		for (int i = 0; i < ruleChanges.Count; ++i)
		{
			RuleChange ruleChange = ruleChanges[i];
			if (ruleChange != null && ruleChange.Modifier != null)
			{
				Modifier modifier = ObjectUtils.Instantiate(ruleChange.Modifier.ResolveModifierPrefab(), transform, true);
				modifier.Owner = ruleChange;
			}
		}
	}

	/// <summary>
	/// The first equipped rule change made from the asset a_assetId, or null.
	/// </summary>
	public static RuleChange GetEquippedRuleChangeById(Data a_data, string a_assetId)
	{
		for (int i = 0; i < a_data.RuleChanges.Count; ++i)
		{
			RuleChange ruleChange = a_data.RuleChanges[i];
			if (ruleChange != null && ruleChange.AssetId == a_assetId)
			{
				return ruleChange;
			}
		}
		return null;
	}
}
