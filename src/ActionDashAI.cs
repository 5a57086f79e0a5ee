/*
 * An AI dash attack: Begin turns the actor to face its current target on the ground plane, halts
 * the nav agent's pathing, triggers the dash animation and starts Move, which pushes the agent
 * along that fixed direction following a curve. Animation events from the dash state drive the
 * hit, the parry window, an antic slow-down and trail effects. When the animator leaves the dash
 * state, Complete runs: it unhooks the animator, reports the attack to AIManager unless a combat
 * transition is underway, and resets per-dash state. Counter and CounterCancel let a parry pause
 * and then resume the animator, while Check decides whether the dash may start.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.AI;

public class ActionDashAI : Fentera.Action, IActionCondition, IActionParry, IActionTarget, IActionAICombat, ICombatEffectContainer
{
	[SerializeField] private float m_maximumSeparation = 2.5f;
	[SerializeField] private float m_maximumAngle = 45f;
	[SerializeField] private float m_anticSpeed = .15f;
	[SerializeField] private string m_animation = "Dash";
	[SerializeField] private float m_distance = 5f;
	[SerializeField] private AnimationCurve m_moveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	[SerializeField] private int m_moveFrames = 20;
	[SerializeField] private int m_moveStartFrame = 0;
	[SerializeField] private CombatSource m_combatSource;

	[SerializeField] private bool m_isBlockable = true;
	[SerializeField] private bool m_isInterceptable = true;

	[SerializeField] private Transform m_effects;
	[SerializeField] private string m_trailStart;
	[SerializeField] private string m_trailStop;

	private AIController m_controller;
	private NavMeshAgent m_navMeshAgent;
	private Targetable m_targetable;
	private Targetable m_target;
	private Vector3 m_direction;
	private float? m_parryTime = null;
	private float m_lastDistance = 0f;
	private bool m_hasHit = false;
	private bool m_isPlayingAntic = false;
	private bool m_trail = false;
	private bool m_countered = false;
	private bool m_wasBlockable = false;
	private CombatEffect[] m_cachedCombatEffects = null;
	private Coroutine m_pause;

	private AnimatorProxy Animator { get { return m_controller.Animator; } }
	/// <summary>
	/// True only if not countered, the target is nearer than m_maximumSeparation scaled by AIScale,
	/// and the angle is under m_maximumAngle; with AIScale 2 the reach becomes 5 units.
	/// </summary>
	private bool CanHit { get { float distance = m_targetable.Distance(m_target); float angle = m_targetable.Angle(m_target); return !m_countered && distance < (m_maximumSeparation * m_controller.AIScale) && angle < m_maximumAngle; } }

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<AIController>();
		m_navMeshAgent = Actor.GetComponent<NavMeshAgent>();
		m_targetable = Actor.GetComponent<Targetable>();
	}

	public override bool Begin()
	{
		if(!base.Begin())
		{
			return false;
		}

		//Setup
		m_target = m_controller.Target;

		Transform transform = ActorTransform;
		// The height difference is removed so the dash stays level and LookRotation does not tilt
		// the actor.
		m_direction = m_target.transform.position - transform.position;
		m_direction.y = 0f;
		m_direction.Normalize();
		transform.rotation = Quaternion.LookRotation(m_direction);
		// Setting the destination to the current position and stopping keeps the agent from
		// pathing while Move drives it directly.
		m_navMeshAgent.SetDestination(transform.position);
		m_navMeshAgent.isStopped = true;

		AnimatorProxy animator = Animator;
		if(animator != null)
		{
			animator.Trigger(m_animation);
			// Leaving the dash state ends the action through OnAnimationExit.
			animator.SetStateExitedDelegate(m_animation, OnAnimationExit);
			AnimatorEvents.Get(animator).OnAnimationEvent += OnAnimationEvent;
		}

		//Play
		StartCoroutine(Move());

		return true;
	}
    
    public override void Complete()
	{
		AnimatorProxy animator = Animator;
		if(animator != null)
		{
			animator.SetStateExitedDelegate(m_animation, null);
			animator.ResetTrigger(m_animation);
			animator.SetGlobalSpeed(1f);
			AnimatorEvents.Get(animator).OnAnimationEvent -= OnAnimationEvent;
		}

		bool isTransitioning = CombatUtils.IsTransitioningToCombat(this);
		if(!isTransitioning)
		{
			// A dash that landed uncountered reports didAttack true and canAttack false, while a
			// countered dash reports both as true.
			bool canAttack = !m_hasHit || m_countered;
			bool didAttack = m_hasHit || m_countered;

			AIManager.Instance.OnCombatantMeleeAttack(m_target, m_controller, didAttack);
			AIManager.Instance.TriggerNextAttackTime(m_target, m_controller, canAttack);
		}

		// Any parry effect still running is stopped here.
		OnParryWindowClose();

		m_lastDistance = 0f;
		m_hasHit = false;
		m_isPlayingAntic = false;
		m_countered = false;
		m_wasBlockable = false;

		if(m_trail)
		{
			OnTrailStop();
		}

		// Stops Move, PlayAntic and any pause ramps so they no longer move the agent or change
		// animator speed after completion.
		StopAllCoroutines();

		base.Complete();
	}



	private IEnumerator Move()
	{
		// Frames are converted at 30 per second, and a negative start delays the movement; 6 start
		// frames give -0.2 s of waiting.
		float elapsedTime = (-m_moveStartFrame) / 30f;
		float moveEndTime = m_moveFrames / 30f;
		while(elapsedTime < 0f)
		{
			float deltaTime = Time.deltaTime;
			// While the antic plays, time advances at m_anticSpeed to stay in step with the slowed
			// animator.
			if(m_isPlayingAntic)
			{
				deltaTime *= m_anticSpeed;
			}
			elapsedTime += deltaTime;
			yield return null;
		}

		while(elapsedTime < moveEndTime)
		{
			float progress = Mathf.Clamp01(elapsedTime / moveEndTime);
			MoveToProgress(progress);
			float deltaTime = Time.deltaTime;
			if(m_isPlayingAntic)
			{
				deltaTime *= m_anticSpeed;
			}
			elapsedTime += deltaTime;
			yield return null;
		}

		// Ensures the full distance is covered even though the loop stops before progress reaches
		// exactly 1.
		MoveToProgress(1f);
	}

	private void MoveToProgress(float a_progress)
	{
		//Move
		float distance = Mathf.Clamp01(m_moveCurve.Evaluate(a_progress)) * m_distance;
		float moveDistance = (distance - m_lastDistance);
		if(moveDistance != 0f)
		{
			Vector3 offset = m_direction * moveDistance;
			m_navMeshAgent.Move(offset);
		}
		m_lastDistance = distance;
	}



	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}

	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		// Events raised by other animator states are ignored.
		if(!a_animatorEvents.IsEventFromState(m_animation, a_animationEvent))
		{
			return;
		}

		switch (a_animationEvent.stringParameter)
		{
			case "hit":
				OnHit();
				break;
			case "parry":
				OnParryWindowOpen();
				break;
			case "antic_start":
				OnStartAntic();
				break;
			case "antic_stop":
				OnStopAntic();
				break;
			case "trail_start":
				OnTrailStart();
				break;
			case "trail_stop":
				OnTrailStop();
				break;
            default:
                break;
		}
	}

	private void OnHit()
	{
		// Guards against repeated hit events, and the flag is set even when CanHit fails, so
		// Complete still reports the attempt.
		if(!m_hasHit)
		{
			m_hasHit = true;

			if(CanHit)
			{
				CombatEffect.Apply(this, new CombatTarget(m_target), ActorTransform);
			}

			//Blow the parry
			OnParryWindowClose();
		}
	}

	private void OnParryWindowOpen()
	{
		// The parry window opens only when the dash targets the player.
		if (m_target != Player.Instance.PlayerController.Targetable)
		{
			return;
		}

		m_parryTime = Time.time;
		// Blockability is captured once so the same effect variant is stopped later and CanCounter
		// reports it.
		m_wasBlockable = CombatUtils.IsBlockable(this);
		CombatUtils.StartMeleeEffect(EffectSet, Model, m_wasBlockable);
	}

	private void OnParryWindowClose()
	{
		if(m_parryTime != null)
		{
			CombatUtils.StopMeleeEffect(EffectSet, Model, m_wasBlockable);
			m_parryTime = null;
		}
	}

	private void OnStartAntic()
	{
		m_isPlayingAntic = true;

		StartCoroutine(PlayAntic());
	}

	private void OnStopAntic()
	{
		m_isPlayingAntic = false;
	}

	private void OnTrailStart()
	{
		m_trail = true;
		EffectSet.Trigger(m_trailStart, Model);
	}

	private void OnTrailStop()
	{
		m_trail = false;
		EffectSet.Trigger(m_trailStop, Model);
	}



	private IEnumerator PlayAntic()
	{
		// Once countered, the pause ramps own the animator speed, so the antic leaves it alone.
		if(m_countered)
		{
			yield break;
		}

		Animator.SetGlobalSpeed(m_anticSpeed);
		// Stays slowed while countered, so the speed is not reset to 1 during a pause.
		while (m_isPlayingAntic || m_countered)
		{
			yield return null;
		}

		Animator.SetGlobalSpeed(1f);
	}

	private IEnumerator PlayPause()
	{
		// Speed falls linearly from its current value to 0 over 0.1 s; halfway through it is half
		// the starting speed.
		float initialSpeed = Animator.GetGlobalSpeed();
		float startTime = Time.time;
		while(Time.time - startTime < .1f)
		{
			float progress = (Time.time - startTime) / .1f;
			Animator.SetGlobalSpeed(initialSpeed * (1 - progress));
			yield return null;
		}
		Animator.SetGlobalSpeed(0f);
	}

	private IEnumerator PlayUnpause()
	{
		// Speed rises from 0 to 1 over 0.1 s, whatever the speed was before.
		float startTime = Time.time;
		while(Time.time - startTime < .1f)
		{
			float progress = (Time.time - startTime) / .1f;
			Animator.SetGlobalSpeed(progress);
			yield return null;
		}
		Animator.SetGlobalSpeed(1f);
	}



	public int CheckCost
	{
		get
		{
			return 50;
		}
	}

	public bool Check()
	{
		Targetable target = m_controller.Target;
		if(target == null)
		{
			return false;
		}

		NavMeshHit hit;
		// NavMeshAgent.Raycast returns true when the straight path to the target is blocked, and
		// in that case the dash is refused.
		if(m_navMeshAgent.Raycast(target.transform.position, out hit))
		{
			return false;
		}

		return true;
	}

	public ICombatEffectContainer Container { get { return this; } }
	public float? ParryTime { get { return m_parryTime; } }
	public bool CanCounter { get { return m_wasBlockable; } }
	public bool CanBePaused { get { return true; } }
	public bool IsPushBack { get { return false; } }

	/// <summary>
	/// Setting m_countered makes CanHit false and holds PlayAntic's loop, and the pause handle is
	/// kept so CounterCancel can stop it.
	/// </summary>
	public void Counter(bool a_pause)
	{
		m_countered = true;
		if (a_pause)
		{
			m_pause = StartCoroutine(PlayPause());
		}
	}

	public void CounterCancel()
	{
		if (m_pause != null)
		{
			StopCoroutine(m_pause);
		}
		// m_countered stays set until Complete resets it.
		StartCoroutine(PlayUnpause());
	}

	public Targetable Target { get { return m_target; } }
	public bool IsPolite { get { return true; } }

	public Targetable Source { get { return m_targetable; } }
	public Model Model { get { return m_controller.Model; } }
	public EffectSet EffectSet { get { return m_controller.EffectSet; } }
	public CombatSourceInfo CombatSourceInfo { get { return CombatUtils.GetCombatSourceInfo(Source, m_combatSource); } }

	CombatCategory ICombatEffectContainer.Category { get { return CombatCategory.Ability; } }
	CombatStage ICombatEffectContainer.Stage { get { return CombatStage.Start; } }
	/// <summary>
	/// Blockable only if configured so and the controller's IgnoreHits count is zero.
	/// </summary>
	public bool IsBlockable { get { return m_isBlockable && m_controller.IgnoreHits == 0; } }
	public bool IsInterceptable { get { return m_isInterceptable; } }
	public bool IgnoreBlock { get { return false; } }
	/// <summary>
	/// Effects are collected once from the children of m_effects, or of this transform when it is
	/// unset, and reused afterward.
	/// </summary>
	public CombatEffect[] CombatEffects { get { if (m_cachedCombatEffects == null) { m_cachedCombatEffects = (m_effects != null ? m_effects : transform).GetChildren<CombatEffect>().ToArray(); } return m_cachedCombatEffects; } }
}
