/*
 * Looks up the short and long names for a creature type and group index through BossNames, stores
 * both in blackboard parameters, then ends the action.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Get Boss Name")]
public class GetBossNameTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<CreatureType> m_creatureType = new BBParameter<CreatureType>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_groupIndex = new BBParameter<int>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<StringLink> m_shortName = new BBParameter<StringLink>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<StringLink> m_longName = new BBParameter<StringLink>();

	/// <summary>
	/// Concatenates the parameter objects themselves rather than their values, so the editor shows
	/// whatever their ToString gives.
	/// </summary>
	protected override string info => "Get Boss Name for " + m_creatureType?.ToString() + " - " + m_groupIndex;

	protected override void OnExecute()
	{
		BossNames.Instance.GetCreatureName(m_creatureType.value, m_groupIndex.value, out var shortName, out var longName);
		m_shortName.value = shortName;
		m_longName.value = longName;
		EndAction();
	}
}
