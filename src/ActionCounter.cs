using UnityEngine;

/// <summary>
/// The counter move. On Begin it looks for an enemy in reach whose attack on this actor has its
/// parry window open: an attack that can be countered is countered (and paused when it allows it),
/// any other is blocked. The actor holds a block (Controller.Blocking) while the counter runs. The
/// animation plays either way; its "transition" event lets the next action follow, and the action
/// ends when the state exits.
/// </summary>
public class ActionCounter : Fentera.Action, IActionTransition
{
	[SerializeField] private string m_animation = "Counter";
	[SerializeField] private float m_range = 3.0f;
	[SerializeField] private bool m_pause = true;
	[SerializeField] private float m_attackDelay = 1.0f;

	private Controller m_controller;
	private Targetable m_targetable;
	private IActionParry m_countered;
	private CounterMode m_mode;
	private bool m_canTransition;

	public CounterMode Mode { get { return m_mode; } }
	public bool CanTransition { get { return m_canTransition; } }

	/// <summary>
	/// A counter that met an attack plays out.
	/// </summary>
	public bool HasReachedPointOfNoReturn { get { return m_mode != CounterMode.None; } }

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<Controller>();
		m_targetable = Actor.GetComponent<Targetable>();
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		m_mode = CounterMode.None;
		m_canTransition = false;
		m_controller.Blocking = true;
		m_countered = FindParry();

		if (m_countered != null)
		{
			if (m_countered.CanCounter)
			{
				m_countered.Counter(m_pause && m_countered.CanBePaused);
				m_mode = CounterMode.Counter;
			}
			else
			{
				m_mode = CounterMode.Block;
			}

			if (AIManager.Instance != null)
			{
				AIManager.Instance.OnTargetableCounter(m_targetable, m_attackDelay, false);
			}
		}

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

		// A countered attack that was paused is let go again.
		if (m_mode == CounterMode.Counter && m_countered != null && m_pause && m_countered.CanBePaused)
		{
			m_countered.CounterCancel();
		}

		m_countered = null;
		m_mode = CounterMode.None;
		m_canTransition = false;
		if (m_controller != null)
		{
			m_controller.Blocking = false;
		}

		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}

	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		if (a_animatorEvents.IsEventFromState(m_animation, a_animationEvent) && a_animationEvent.stringParameter == "transition")
		{
			m_canTransition = true;
		}
	}

	/// <summary>
	/// The attack aimed at this actor, by an enemy in reach, whose parry window opened first; an
	/// attack that cannot be intercepted is not met.
	/// </summary>
	private IActionParry FindParry()
	{
		IActionParry best = null;
		float bestTime = float.MaxValue;
		BetterList<Targetable> enemies = m_targetable.EnumerateWithinRadiusLOS(m_range, m_targetable.GetEnemyTeams());
		for (int i = 0; i < enemies.size; i++)
		{
			Actor actor = enemies[i].GetComponent<Actor>();
			if (actor == null)
			{
				continue;
			}

			IActionParry parry = actor.GetRunningAction<IActionParry>();
			IActionTarget aimed = actor.GetRunningAction<IActionTarget>();
			ICombatEffectContainer attack = parry as ICombatEffectContainer;
			if (parry == null || parry.ParryTime == null || aimed == null || aimed.Target != m_targetable || (attack != null && !attack.IsInterceptable))
			{
				continue;
			}

			if (parry.ParryTime.Value < bestTime)
			{
				best = parry;
				bestTime = parry.ParryTime.Value;
			}
		}
		return best;
	}
}
