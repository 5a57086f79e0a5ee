using UnityEngine;

/// <summary>
/// A blow. Besides its stat change (usually damage) it records itself as the last hit on the
/// target's controller and posts a StimulusHit to the target's actor, so the target reacts. A
/// target holding a block against a blockable blow facing it takes no damage; a block breaker
/// goes through the block. An AI that ignores hits is not touched at all.
/// </summary>
public class CombatEffectHit : CombatEffect
{
	[SerializeField] private string m_hitId;
	[SerializeField] private HitDirection m_direction = HitDirection.Center;
	[SerializeField] private HitDirectionVertical m_verticalDirection = HitDirectionVertical.Normal;
	[SerializeField] private HitImpulse m_impulse = new HitImpulse();
	[SerializeField] private bool m_blockBreaker;

	private ICombatEffectContainer m_container;

	/// <summary>
	/// The container the hit belongs to: the last one that applied it, or the one set by its owner
	/// for hits posted directly (e.g. an actor striking a wall).
	/// </summary>
	public ICombatEffectContainer Container
	{
		get { return m_container; }
		set { m_container = value; }
	}

	/// <summary>
	/// Names the hit for the reactions; the object's name when no id is set.
	/// </summary>
	public string HitId { get { return string.IsNullOrEmpty(m_hitId) ? name : m_hitId; } }

	public HitDirection Direction { get { return m_direction; } }
	public HitDirectionVertical VerticalDirection { get { return m_verticalDirection; } }
	public HitImpulse Impulse { get { return m_impulse; } }

	protected override bool OnApply(ICombatEffectContainer a_container, Targetable a_target, Transform a_origin)
	{
		m_container = a_container;

		AIController ai = a_target.AIController;
		if (ai != null && ai.IgnoreHits > 0)
		{
			return false;
		}

		Destroyable destroyable = a_target.Destroyable;
		if (destroyable != null && destroyable.IsDead)
		{
			return false;
		}

		Vector3 from = a_origin != null ? a_origin.position : a_target.transform.position - a_target.transform.forward;
		Vector3 direction = a_target.transform.position - from;
		direction.y = 0.0f;
		direction = direction.sqrMagnitude > 0.0f ? direction.normalized : -a_target.transform.forward;

		Controller controller = a_target.Controller;
		bool blocking = controller != null && controller.Blocking && CombatUtils.IsBlockable(a_container) && Vector3.Dot(a_target.transform.forward, direction) < 0.0f;
		bool blocked = blocking && !m_blockBreaker;
		bool blockBroken = blocking && m_blockBreaker;

		if (controller != null)
		{
			// Recorded before the damage, so a death reaction already knows the killing blow.
			controller.RecordHit(new Hit { Effect = this, Direction = direction, Position = from });
		}

		if (!blocked)
		{
			base.OnApply(a_container, a_target, a_origin);
		}

		Actor actor = a_target.GetComponent<Actor>();
		if (actor != null && (destroyable == null || !destroyable.IsDead))
		{
			actor.PostStimulus(new StimulusHit(this, direction, blocked, blockBroken));
		}

		return true;
	}
}
