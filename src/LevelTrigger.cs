using UnityEngine;

/// <summary>
/// A trigger zone of a level: when the player enters it, it tells its level triggerable its id,
/// once.
/// </summary>
public class LevelTrigger : MonoBehaviour
{
	[SerializeField] private LevelTriggerable m_target;
	[SerializeField] private string m_id;

	private bool m_triggered;

	private void OnTriggerEnter(Collider a_other)
	{
		Targetable targetable = TargetUtils.GetTargetable(a_other);
		if (!m_triggered && targetable != null && targetable.GetComponent<PlayerController>() != null)
		{
			m_triggered = true;
			m_target.OnTrigger(m_id);
		}
	}
}
