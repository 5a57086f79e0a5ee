using UnityEngine;

/// <summary>
/// A test on a source and a target in combat: it passes for an allied target when m_allies is set
/// and for an enemy one when m_enemies is set.
/// </summary>
public class CombatFilter : MonoBehaviour
{
	[SerializeField] private bool m_allies;
	[SerializeField] private bool m_enemies = true;

	public bool DoCheck(Targetable a_source, Targetable a_target)
	{
		if (a_source == null || a_target == null)
		{
			return false;
		}
		return a_source.IsAlly(a_target) ? m_allies : m_enemies;
	}
}
