using UnityEngine;

/// <summary>
/// The reaction to a hit (a StimulusHit). The actor turns as its facing rule says, the animator is
/// told where the hit came from (HitDirection, HitDirectionVertical) and the reaction animation
/// plays; the action ends when that state exits. A knockdown reaction puts the actor on the
/// ground, a stun one leaves it stunned while it plays.
/// </summary>
public class ActionHit : Fentera.Action
{
	/// <summary>
	/// How the actor turns to a hit: not at all, to face it, to turn its back to it, or to
	/// whichever of the two is nearer.
	/// </summary>
	public enum Facing
	{
		Ignore,
		Front,
		Back,
		FrontOrBack,
	}

	[SerializeField] private string m_animation = "Hit";
	[SerializeField] private string m_blockedAnimation = "HitBlocked";
	[SerializeField] private Facing m_facing = Facing.FrontOrBack;
	[SerializeField] private bool m_isKnockdown;
	[SerializeField] private bool m_isStun;

	private Controller m_controller;
	private string m_playing;

	public bool IsKnockdown { get { return m_isKnockdown; } }
	public bool IsStun { get { return m_isStun; } }

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<Controller>();
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		StimulusHit hit = Stimulus as StimulusHit;
		m_playing = hit != null && hit.Blocked && !hit.BlockBreaker ? m_blockedAnimation : m_animation;

		AnimatorProxy animator = m_controller.Animator;
		if (hit != null)
		{
			Face(hit.Direction);

			if (animator != null)
			{
				animator.SetFloat(Animator.StringToHash("HitDirection"), hit.CalculateAngle(ActorTransform, m_facing != Facing.Ignore));
				animator.SetFloat(Animator.StringToHash("HitDirectionVertical"), hit.Effect != null ? hit.CalculateVerticalDirection() : 1.0f);
			}
		}

		if (animator != null)
		{
			animator.Trigger(m_playing);
			animator.SetStateExitedDelegate(m_playing, OnAnimationExit);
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
		if (animator != null && m_playing != null)
		{
			animator.SetStateExitedDelegate(m_playing, null);
			animator.ResetTrigger(m_playing);
		}
		m_playing = null;

		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}

	/// <summary>
	/// a_direction is the way the blow travelled; facing the hit means looking against it.
	/// </summary>
	private void Face(Vector3 a_direction)
	{
		a_direction.y = 0.0f;
		if (m_facing == Facing.Ignore || a_direction.sqrMagnitude <= 0.0f)
		{
			return;
		}

		a_direction.Normalize();
		Transform actorTransform = ActorTransform;
		Quaternion front = Quaternion.LookRotation(-a_direction);
		Quaternion back = Quaternion.LookRotation(a_direction);

		switch (m_facing)
		{
			case Facing.Front:
				actorTransform.rotation = front;
				break;
			case Facing.Back:
				actorTransform.rotation = back;
				break;
			case Facing.FrontOrBack:
				actorTransform.rotation = Quaternion.Angle(actorTransform.rotation, front) <= Quaternion.Angle(actorTransform.rotation, back) ? front : back;
				break;
		}
	}
}
