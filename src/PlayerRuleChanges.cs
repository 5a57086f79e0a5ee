/// <summary>
/// Puts rule changes on the player and takes them off again.
/// </summary>
public static class PlayerRuleChanges
{
	public static void Equip(RuleChange a_ruleChange)
	{
		Player.Instance.RuleChangesData.RuleChanges.Add(a_ruleChange);
	}

	/// <summary>
	/// Takes one entry of a_ruleChange off; a rule change not equipped (or null) is ignored.
	/// </summary>
	public static void Unequip(RuleChange a_ruleChange)
	{
		if (a_ruleChange != null)
		{
			Player.Instance.RuleChangesData.RuleChanges.Remove(a_ruleChange);
		}
	}

	public static void UnequipAll()
	{
		Player.Instance.RuleChangesData.RuleChanges.Clear();
	}
}
