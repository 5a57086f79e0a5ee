using UnityEngine;

/// <summary>
/// A change to the rules of a run, kept as an asset: while the player has it equipped, its
/// modifier is made for every fight.
/// </summary>
public class RuleChange : MonoBehaviour, IAsset, IModifierOwner
{
	[SerializeField]
	private string m_id;

	[SerializeField]
	[HideInInspector]
	private string m_assetGuid;

	[SerializeField]
	private ModifierRef m_modifier;

	public ModifierRef Modifier { get { return m_modifier; } }

	public string AssetId { get { return m_id; } }
	public string AssetGuid { get { return m_assetGuid; } }

	/// <summary>
	/// Makes an instance of a_prefab under a_parent (at the root when null). It keeps the
	/// prefab's name, so it is found by the prefab's asset id.
	/// </summary>
	public static RuleChange Create(RuleChange a_prefab, Transform a_parent)
	{
		RuleChange ruleChange = Instantiate(a_prefab);
		ruleChange.name = a_prefab.name;
		ruleChange.transform.parent = a_parent;
		return ruleChange;
	}
}
