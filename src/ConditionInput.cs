using UnityEngine;

//================================================================================

/// <summary>
/// Passes when the player pressed its button lately (within the buffer time) while the fight
/// takes the player's input (CombatEncounter.AllowInput); the press that passes is used up, so
/// one press starts one action. Placed last under the player's action it starts.
/// </summary>
public class ConditionInput : Condition
{
	[SerializeField]
	private InputButton m_button = InputButton.Attack;
	[SerializeField]
	private float m_bufferTime = 0.3f;

	public override bool Check()
	{
		CombatEncounter encounter = CombatEncounter.Instance;
		Fentera.InputManager input = Fentera.InputManager.Instance;
		if (encounter == null || !encounter.AllowInput || input == null || input.GetTimeSinceButtonPressed(m_button) > m_bufferTime)
		{
			return false;
		}

		input.ClearButtonPressed(m_button);
		return true;
	}
}
