/*
 * When the agent is a weapon equipment card, records whether the player is poisoned and shifts the
 * weapon's damage and ability attack counter by the blackboard offsets: they are added while
 * poisoned and subtracted otherwise. Agents that are not weapons are left alone, but the action
 * still ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Bespoke")]
[Name("Scarab Grasp")]
public class ScarabGraspTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	[RequiredField]
	public BBParameter<bool> m_applied;

	[SerializeField]
	[HideInInspector]
	[RequiredField]
	public BBParameter<int> m_damageOffset;

	[SerializeField]
	[HideInInspector]
	[RequiredField]
	public BBParameter<int> m_abilityOffset;

	protected override void OnExecute()
	{
		EquipmentCard card = ownerSystem.agent.GetComponent<EquipmentCard>();
		if (card != null && card.EquipmentCategory == Equipment.EquipmentType.Weapon)
		{
			bool applied = (Player.Instance.Poison.Get() != 0);
			m_applied.value = applied;

			int damageOffset = m_damageOffset.value;
			int abilityOffset = m_abilityOffset.value;

			// Example: offsets of 2 and 1 give +2 damage and +1 counter when poison is non-zero,
			// and -2 and -1 when it is zero.
			if (!applied)
			{
				damageOffset = -damageOffset;
				abilityOffset = -abilityOffset;
			}
			
			card.WeaponDamage += damageOffset;
			card.AbilityAttackCounter += abilityOffset;
		}

		EndAction();
	}
}
