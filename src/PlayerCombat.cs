using UnityEngine;

/// <summary>
/// The player's combat moves for one stance (one-handed, dual wielding, ...). It sits under the
/// player; the player controller switches between them when the stance changes. It counts the
/// player's combo: each blow that deals damage adds one and puts off the AIs' next attacks on the
/// player (AIManager.TimeComboCounterAIDelay), and the combo drops back to zero when no blow lands
/// for a while.
/// </summary>
public class PlayerCombat : MonoBehaviour
{
	[SerializeField] private string m_attackTrigger = "Attack";
	[SerializeField] private float m_comboTimeout = 2.0f;

	private int m_comboCounter;
	private float m_lastComboTime;

	public int ComboCounter { get { return m_comboCounter; } }

	/// <summary>
	/// Makes the moves from the prefab under a_parent, put away until the player switches to them.
	/// </summary>
	public static PlayerCombat Create(PlayerCombat a_prefab, Transform a_parent)
	{
		PlayerCombat combat = Instantiate(a_prefab, a_parent);
		combat.gameObject.SetActive(false);
		return combat;
	}

	/// <summary>
	/// A blow of the player dealt damage.
	/// </summary>
	public void OnDamageDealt()
	{
		m_comboCounter++;
		m_lastComboTime = Time.time;

		// The AIs fighting the player hold back their next attacks while its combo runs.
		if (AIManager.Instance != null)
		{
			AIManager.Instance.DelayNextAttack(GetComponentInParent<Targetable>(), AIManager.Instance.TimeComboCounterAIDelay);
		}
	}

	/// <summary>
	/// Stops the player's attacking: a_resetCombo drops the combo, and a_endAttack ends the melee
	/// attack being played and any attack input still waiting in the animator.
	/// </summary>
	public void ResetAttack(bool a_resetCombo, bool a_endAttack)
	{
		if (a_resetCombo)
		{
			m_comboCounter = 0;
		}

		PlayerController controller = GetComponentInParent<PlayerController>();
		if (!a_endAttack || controller == null)
		{
			return;
		}

		Actor actor = controller.GetComponent<Actor>();
		ActionMelee melee = actor != null ? actor.GetRunningAction<ActionMelee>() : null;
		if (melee != null)
		{
			melee.Complete();
		}

		if (controller.Animator != null)
		{
			controller.Animator.ResetTrigger(m_attackTrigger);
		}
	}

	private void Update()
	{
		if (m_comboCounter > 0 && Time.time - m_lastComboTime > m_comboTimeout)
		{
			m_comboCounter = 0;
		}
	}
}
