using UnityEngine;

/// <summary>
/// An actor knocked to the ground by what starts it (its stimuli): it drops, and once its
/// animation's "prone" event comes it lies as a prone target (see TargetUtils.IsTargetProne) until
/// the animation ends and it gets up. While it runs its target score is offset (lower scores are
/// picked first).
/// </summary>
public class ActionProne : Fentera.Action, IActionProne, IActionTargetScore
{
	[SerializeField] private string m_animation = "Prone";
	[SerializeField] private float m_targetScoreOffset;

	private Controller m_controller;
	private bool m_dropping;

	/// <summary>
	/// True while the actor is still dropping to the ground.
	/// </summary>
	public bool IsProne { get { return m_dropping; } }

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<Controller>();
	}

	public float GetTargetScoreOffset(ActionMelee.Mode a_mode)
	{
		return m_targetScoreOffset;
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		m_dropping = true;
		AnimatorProxy animator = m_controller.Animator;
		if (animator != null)
		{
			animator.Trigger(m_animation);
			animator.SetStateExitedDelegate(m_animation, OnAnimationExit);
			AnimatorEvents.Get(animator).OnAnimationEvent += OnAnimationEvent;
		}
		else
		{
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

		m_dropping = false;
		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}

	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		if (a_animatorEvents.IsEventFromState(m_animation, a_animationEvent) && a_animationEvent.stringParameter == "prone")
		{
			m_dropping = false;
		}
	}
}
