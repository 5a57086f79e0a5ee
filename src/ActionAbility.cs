using UnityEngine;

/// <summary>
/// The player using the ability of its equipped weapon or artifact (its card's Ability): it does
/// not begin while the ability has no use left; its animation plays and its "use" event uses the
/// ability. The action ends when the animation state exits.
/// </summary>
public class ActionAbility : Fentera.Action, IActionCondition
{
	[SerializeField] private Equipment.EquipmentType m_equipment = Equipment.EquipmentType.Artifact;
	[SerializeField] private string m_animation = "Artifact";

	private Controller m_controller;
	private Ability m_ability;

	private Ability EquippedAbility
	{
		get
		{
			EquipmentCard card = Inventory.GetEquippedCard(Player.Instance.InventoryData, m_equipment);
			return card != null ? card.Ability : null;
		}
	}

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<Controller>();
	}

	public bool Check()
	{
		Ability ability = EquippedAbility;
		return ability != null && ability.CanUse;
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		m_ability = EquippedAbility;
		AnimatorProxy animator = m_controller.Animator;
		if (animator != null)
		{
			animator.Trigger(m_animation);
			animator.SetStateExitedDelegate(m_animation, OnAnimationExit);
			AnimatorEvents.Get(animator).OnAnimationEvent += OnAnimationEvent;
		}
		else
		{
			m_ability.Use();
			Complete();
		}

		return true;
	}

	public override void Complete()
	{
		AnimatorProxy animator = m_controller != null ? m_controller.Animator : null;
		if (animator != null)
		{
			animator.SetStateExitedDelegate(m_animation, null);
			animator.ResetTrigger(m_animation);
			AnimatorEvents.Get(animator).OnAnimationEvent -= OnAnimationEvent;
		}

		m_ability = null;
		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}

	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		if (m_ability != null && a_animatorEvents.IsEventFromState(m_animation, a_animationEvent) && a_animationEvent.stringParameter == "use")
		{
			m_ability.Use();
		}
	}
}
