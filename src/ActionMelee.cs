using System.Linq;
using UnityEngine;

/// <summary>
/// A melee attack. It picks the best target in front of the actor (see TargetUtils.FindTarget),
/// turns to it and plays its animation; the animation's "hit" event applies the attack's combat
/// effects to the target. The "transition" event lets a following action start, and
/// "point_of_no_return" marks where the swing can no longer be dropped. The action ends when the
/// animation state exits. A finisher strikes a prone target (TargetUtils.FindProneTarget): the
/// target's animator is told its last hit is a finisher and from which side it comes
/// (LastHitWasFinisher, FinisherDirection), which its death plays; a finisher on Kallas wins the
/// boss battle's stage and plays its finisher camera, and its "transition" moves the battle on.
/// </summary>
public class ActionMelee : Fentera.Action, IActionTransition, IActionTarget, ICombatEffectContainer
{
	/// <summary>
	/// What the attack is for: to hurt, or to stun a blocking or armoured target.
	/// </summary>
	public enum Mode
	{
		Attack,
		Stun,
	}

	[SerializeField] private string m_animation = "Attack";
	[SerializeField] private Mode m_mode = Mode.Attack;
	[SerializeField] private float m_range = 2.5f;
	[SerializeField] private float m_angle = 60.0f;
	[SerializeField] private Transform m_effects;
	[SerializeField] private CombatSource m_combatSource = CombatSource.Melee;
	[SerializeField] private bool m_isBlockable = true;
	[SerializeField] private bool m_isInterceptable = true;
	[SerializeField] private bool m_finisher;

	private Controller m_controller;
	private Targetable m_targetable;
	private Targetable m_target;
	private bool m_hasHit;
	private bool m_canTransition;
	private bool m_hasReachedPointOfNoReturn;
	private CombatEffect[] m_cachedCombatEffects;

	public bool HasHit { get { return m_hasHit; } }
	public bool CanTransition { get { return m_canTransition; } }
	public bool HasReachedPointOfNoReturn { get { return m_hasReachedPointOfNoReturn; } }
	public Targetable Target { get { return m_target; } }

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

		m_hasHit = false;
		m_canTransition = false;
		m_hasReachedPointOfNoReturn = false;

		Transform actorTransform = ActorTransform;
		m_target = m_finisher
			? TargetUtils.FindProneTarget(m_targetable, actorTransform.forward, m_range, m_angle)
			: TargetUtils.FindTarget(m_targetable, actorTransform.forward, m_range, m_angle, false, null, m_mode);
		if (m_finisher && m_target != null)
		{
			BeginFinisher();
		}
		if (m_target != null)
		{
			Vector3 direction = m_target.transform.position - actorTransform.position;
			direction.y = 0.0f;
			if (direction.sqrMagnitude > 0.0f)
			{
				actorTransform.rotation = Quaternion.LookRotation(direction.normalized);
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
			// Without an animator there is nothing to time the swing: it lands and ends at once.
			OnHit();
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

		m_target = null;
		m_canTransition = false;
		m_hasReachedPointOfNoReturn = false;

		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}

	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		if (!a_animatorEvents.IsEventFromState(m_animation, a_animationEvent))
		{
			return;
		}

		switch (a_animationEvent.stringParameter)
		{
			case "hit":
				OnHit();
				break;
			case "transition":
				m_canTransition = true;
				if (IsBossFinisher)
				{
					BossBattleManager.Instance.PlayerFinisherStageTransition();
				}
				break;
			case "point_of_no_return":
				m_hasReachedPointOfNoReturn = true;
				break;
		}
	}

	private bool IsBossFinisher
	{
		get { return m_finisher && m_target != null && BossBattleManager.Instance != null && m_target.GetComponent<Kallas>() != null; }
	}

	private void BeginFinisher()
	{
		bool flipped = false;
		if (IsBossFinisher)
		{
			BossBattleManager.Instance.BossStageFightWon();
			flipped = BossBattleManager.Instance.BossProneFinisherBegin();
		}

		AnimatorProxy targetAnimator = m_target.Controller != null ? m_target.Controller.Animator : null;
		if (targetAnimator != null)
		{
			targetAnimator.Animator.SetBool("LastHitWasFinisher", true);
			targetAnimator.SetFloat(Animator.StringToHash("FinisherDirection"), flipped ? 1.0f : 0.0f);
		}
	}

	private void OnHit()
	{
		// One hit per swing, and only on a target still in reach.
		if (m_hasHit)
		{
			return;
		}
		m_hasHit = true;

		if (m_target != null && m_targetable.CanAttack(m_target) && m_targetable.Distance(m_target) <= m_range)
		{
			CombatEffect.Apply(this, new CombatTarget(m_target), ActorTransform);
		}
	}

	#region ICombatEffectContainer implementation

	public Targetable Source { get { return m_targetable; } }
	public Model Model { get { return m_controller.Model; } }
	public EffectSet EffectSet { get { return m_controller.EffectSet; } }
	public CombatSourceInfo CombatSourceInfo { get { return CombatUtils.GetCombatSourceInfo(Source, m_combatSource); } }
	public CombatCategory Category { get { return CombatCategory.Ability; } }
	public CombatStage Stage { get { return CombatStage.Start; } }
	public bool IsBlockable { get { return m_isBlockable; } }
	public bool IsInterceptable { get { return m_isInterceptable; } }
	public bool IgnoreBlock { get { return false; } }

	public CombatEffect[] CombatEffects
	{
		get
		{
			if (m_cachedCombatEffects == null)
			{
				m_cachedCombatEffects = ObjectUtils.GetChildren<CombatEffect>(m_effects != null ? m_effects : transform).ToArray();
			}
			return m_cachedCombatEffects;
		}
	}

	#endregion
}
