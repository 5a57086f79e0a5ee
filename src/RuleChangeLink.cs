using System;

/// <summary>
/// Serializable reference to a rule change. A link made from an instance (a rule change created
/// from its prefab) resolves to that instance while it lives, and otherwise through the asset
/// manager's rule change library.
/// </summary>
[Serializable]
public class RuleChangeLink : AssetLink<RuleChange>
{
	[NonSerialized]
	private RuleChange m_instance;

	public RuleChangeLink()
	{
	}

	public RuleChangeLink(RuleChange a_ruleChange)
	{
		m_instance = a_ruleChange;
		Set(a_ruleChange);
	}

	public override Type Type
	{
		get { return typeof(RuleChange); }
	}

	public override IAssetQuery<RuleChange> AssetLibrary
	{
		get { return AssetManager.Instance.RuleChanges; }
	}

	public override RuleChange Resolve()
	{
		if (m_instance != null)
		{
			return m_instance;
		}
		return base.Resolve();
	}
}
