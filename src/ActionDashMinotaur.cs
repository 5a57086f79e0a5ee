/*
 * Drives an AI actor's dash toward its controller's target. Begin faces the target on the
 * horizontal plane, stops nav-mesh steering and obstacle avoidance, triggers the dash animation
 * and starts the Move coroutine. After a startup delay, Move advances the actor along a curve each
 * frame through MoveToProgress. MoveToProgress stops at nav-mesh edges, posts an environment hit
 * stimulus when blocked, and applies combat effects once per dash to each targetable swept.
 * Animation events open the parry window and start or stop a slowed antic phase, and
 * m_isPlayingAntic slows both the animator and Move's clock. Complete runs when the animation
 * state exits and restores avoidance, animator speed and the parry node before stopping
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.AI;

/// <summary>
/// Serves as its own combat effect container, so effects applied by CombatEffect.Apply read
/// blockability, source info and effects from the properties below.
/// </summary>
public class ActionDashMinotaur : Fentera.Action, IActionCondition, IActionParry, IActionTarget, IActionAICombat, ICombatEffectContainer
{
    /// <summary>
    /// Used both as the animator global speed and as a multiplier on Move's time step while an
    /// antic plays, so 0.15 runs both at 15%.
    /// </summary>
    [SerializeField]
    private float m_anticSpeed = 0.15f;
    [SerializeField]
    private string m_animation = "Dash";
    [SerializeField]
    private float m_distance = 5.0f;
    [SerializeField]
    private AnimationCurve m_moveCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
    /// <summary>
    /// Counted at 30 frames per second, so 20 frames gives a 0.667 s dash.
    /// </summary>
    [SerializeField]
    private int m_moveFrames = 20;
    [SerializeField]
    private CombatSource m_combatSource;
    [SerializeField]
    private Transform m_effects;
    [SerializeField]
    private CombatEffectHit m_environmentHitLight;
    [SerializeField]
    private CombatEffectHit m_environmentHitHeavy;
    /// <summary>
    /// Delay before movement starts, also at 30 frames per second.
    /// </summary>
    [SerializeField]
    private int m_moveStartFrame;
    [SerializeField]
    private bool m_isBlockable = true;
    [SerializeField]
    private bool m_isInterceptable = true;
    /// <summary>
    /// Scales the agent radius to get the width of the hit sweep.
    /// </summary>
    [SerializeField]
    private float m_collisionSizeMultiplier = 2.0f;
    [SerializeField]
    private string m_timerId;
    /// <summary>
    /// When false the timer is registered at float.MinValue; when true it starts at the current
    /// time.
    /// </summary>
    [SerializeField]
    private bool m_resetInitialTimer;
    /// <summary>
    /// Added to the parry attach node's height while the parry window is open and subtracted when
    /// it closes.
    /// </summary>
    [SerializeField]
    private float m_parryOffset;

    private Targetable m_targetable;
    private Targetable m_target;
    private Vector3 m_direction;
    private List<Targetable> m_hitTargets = new List<Targetable>();
    /// <summary>
    /// Saved in Begin and restored in Complete.
    /// </summary>
    private ObstacleAvoidanceType m_obstacleAvoidanceType;
    /// <summary>
    /// Null while no parry window is open, otherwise the time it opened.
    /// </summary>
    private float? m_parryTime;
    /// <summary>
    /// Curve distance already covered, so each step moves only the difference.
    /// </summary>
    private float m_lastDistance;
    private bool m_isPlayingAntic;
    private CombatEffect[] m_cachedCombatEffects;

    /// <summary>
    /// Looked up with GetComponent on every access and not cached.
    /// </summary>
    private AIController Controller
    {
        get { return this.Actor.GetComponent<AIController>(); }
    }

    private AnimatorProxy Animator
    {
        get { return this.Controller.Animator; }
    }

    private NavMeshAgent NavMeshAgent
    {
        get { return this.Actor.GetComponent<NavMeshAgent>(); }
    }

    private Targetable Targetable
    {
        get { return m_targetable; }
    }

    protected override void Start()
    {
        base.Start();
        // The environment hit effects report this action as their container when posted as
        // stimuli.
        m_environmentHitLight.Container = this;
        m_environmentHitHeavy.Container = this;

        if (!string.IsNullOrEmpty(m_timerId))
        {
            CombatManager.Instance.AddTimer(m_timerId, !m_resetInitialTimer ? float.MinValue : Time.time);
        }

        // Cached for Targetable and Source, which MoveToProgress uses for its casts and sweeps.
        m_targetable = this.Actor.GetComponent<Targetable>();
    }

    public override bool Begin()
    {
        if (!base.Begin())
            return false;

        m_target = this.Controller.Target;
        m_direction = m_target.transform.position - this.Actor.transform.position;
        m_direction.y = 0.0f;
        m_direction.Normalize();

        // A target straight above or below leaves a zero vector after flattening, since (0,0,0)
        // cannot be normalized, so the actor's forward is used.
        if (m_direction.sqrMagnitude < 0.1f)
        {
            m_direction = this.Actor.transform.forward;
        }

        this.Actor.transform.rotation = Quaternion.LookRotation(m_direction);

        // Pinning the destination to the current position and stopping the agent keeps it from
        // steering while agent.Move drives the dash.
        NavMeshAgent.SetDestination(this.Actor.transform.position);
        NavMeshAgent.isStopped = true;

        m_obstacleAvoidanceType = NavMeshAgent.obstacleAvoidanceType;
        NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;

        AnimatorProxy animator = Animator;
        if (animator != null)
        {
            animator.Trigger(m_animation);
            // When the dash state exits, OnAnimationExit calls Complete, which ends the action.
            animator.SetStateExitedDelegate(m_animation, OnAnimationExit);

            AnimatorEvents animatorEvents = AnimatorEvents.Get(animator);
            animatorEvents.OnAnimationEvent += OnAnimationEvent;
        }

        if (!string.IsNullOrEmpty(m_timerId))
        {
            CombatManager.Instance.ResetTimer(m_timerId);
        }

        StartCoroutine(Move());
        return true;
    }

    public override void Complete()
    {
        AnimatorProxy animator = Animator;
        if (animator != null)
        {
            animator.SetStateExitedDelegate(m_animation, null);
            animator.ResetTrigger(m_animation);

            AnimatorEvents animatorEvents = AnimatorEvents.Get(animator);
            animatorEvents.OnAnimationEvent -= OnAnimationEvent;
        }

        // AI attack bookkeeping is skipped when the action is handing over to combat, and
        // otherwise reports whether anything was hit.
        bool isTransitioningToCombat = CombatUtils.IsTransitioningToCombat(this);

        if (!isTransitioningToCombat)
        {
            AIManager.Instance.OnCombatantMeleeAttack(m_target, this.Controller, m_hitTargets.Count > 0);
            AIManager.Instance.TriggerNextAttackTime(m_target, this.Controller, false);
        }

        m_hitTargets.Clear();

        NavMeshAgent.obstacleAvoidanceType = m_obstacleAvoidanceType;

        // Also removes the parry node offset if the window is still open.
        OnParryWindowClose();

        m_lastDistance = 0.0f;
        // PlayAntic is stopped below before it can restore the speed, so it is reset here.
        if (m_isPlayingAntic && animator != null)
        {
            animator.SetGlobalSpeed(1.0f);
        }
        m_isPlayingAntic = false;

        // Stops Move and any PlayAntic coroutine.
        StopAllCoroutines();
        base.Complete();
    }

    private IEnumerator Move()
    {
        float progress = 0.0f;
        // Progress is in seconds, slowed by m_anticSpeed while an antic plays.
        float moveStart = m_moveStartFrame / 30.0f;

        while (progress < moveStart)
        {
            float delta = Time.deltaTime;
            if (m_isPlayingAntic)
            {
                delta *= m_anticSpeed;
            }

            progress += delta;
            yield return null;
        }

        // Carries the overshoot into the move phase, so with moveStart 0.1 and progress 0.116 the
        // dash begins at 0.016 s.
        progress -= moveStart;

        float time = m_moveFrames / 30.0f;

        while (progress < time)
        {
            float normalProgress = Mathf.Clamp01(progress / time);

            this.MoveToProgress(normalProgress);

            float delta = Time.deltaTime;
            if (m_isPlayingAntic)
            {
                delta *= m_anticSpeed;
            }

            progress += delta;
            yield return null;
        }

        // The last frame can step past time, so the end of the curve is applied explicitly.
        this.MoveToProgress(1.0f);
    }

    private void MoveToProgress(float a_progress)
    {
        // The curve value is clamped to 0..1 and scaled: with m_distance 5 and curve 0.4 this
        // gives 2.0, and if m_lastDistance is 1.5 the step is 0.5.
        float currentDistance = Mathf.Clamp01(m_moveCurve.Evaluate(a_progress)) * m_distance;
        float distance = currentDistance - m_lastDistance;

        if (distance != 0.0f)
        {
            NavMeshAgent agent = NavMeshAgent;
            NavMeshHit navMeshHit;
            // NavMeshAgent.Raycast returns true when the nav-mesh boundary blocks the straight
            // line to the step's end point.
            if (agent.Raycast(agent.transform.position + (m_direction * distance), out navMeshHit))
            {
                RaycastHit boxHit;
                // Sphere cast on layer mask 1 over the step plus the agent radius: a physics hit
                // posts the heavy environment hit, a pure nav-mesh edge the light one.
                if (Physics.SphereCast(this.Targetable.AimTransform.position, this.Targetable.Radius, m_direction, out boxHit, distance + agent.radius, 1))
                {
                    this.Actor.PostStimulus(new StimulusHit(m_environmentHitHeavy, -m_direction, false, false));
                }
                else
                {
                    this.Actor.PostStimulus(new StimulusHit(m_environmentHitLight, -m_direction, false, false));
                }

                // Shortens the step to the distance to the nav-mesh hit, with infinite values
                // treated as no movement.
                distance = navMeshHit.distance;
                if (distance == float.PositiveInfinity || distance == float.NegativeInfinity)
                {
                    distance = 0.0f;
                }
            }

            Targetable targetable = this.Targetable;
            // Sweeps the shortened step for targetables of all teams, and IsTarget filters the
            // results.
            BetterList<Targetable> targetables = targetable.EnumerateWithinCast(m_direction, distance, agent.radius * m_collisionSizeMultiplier, agent.height, TeamType.All);
            for (int i = 0; i < targetables.size; ++i)
            {
                Targetable target = targetables[i];
                if (IsTarget(target))
                {
                    m_hitTargets.Add(target);
                    CombatEffect.Apply(this, new CombatTarget(target), this.Actor.transform);
                }
            }

            Vector3 vector = m_direction * distance;
            agent.Move(vector);
        }

        // Records the full curve distance even when the move was shortened, so the blocked part is
        // not tried again.
        m_lastDistance = currentDistance;
    }

    /// <summary>
    /// Rejects inactive, hidden or dead targetables and any already hit in this dash, since
    /// m_hitTargets is cleared only in Complete.
    /// </summary>
    private bool IsTarget(Targetable a_target)
    {
        if (!a_target.gameObject.activeSelf)
        {
            return false;
        }

        if (a_target.Hidden)
        {
            return false;
        }

        if (a_target.Destroyable != null && a_target.Destroyable.IsDead)
        {
            return false;
        }

        if (m_hitTargets.Contains(a_target))
        {
            return false;
        }

        return true;
    }

    private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
    {
        this.Complete();
    }

    /// <summary>
    /// The dash is usable only when a target exists and the straight nav-mesh line from the actor
    /// to it is unobstructed.
    /// </summary>
    public bool Check()
    {
        Targetable target = this.Controller.Target;
        if (target == null)
        {
            return false;
        }

        NavMeshHit hit;
        if (this.NavMeshAgent.Raycast(target.transform.position, out hit))
        {
            return false;
        }

        return true;
    }

    public int CheckCost
    {
        get { return 50; }
    }

    public float? ParryTime
    {
        get { return m_parryTime; }
    }

    public bool CanCounter
    {
        get { return false; }
    }

    public void Counter(bool a_pause)
    {
        throw new NotSupportedException();
    }

    public void CounterCancel()
    {
        throw new NotSupportedException();
    }

    public Targetable Target
    {
        get { return m_target; }
    }

    public bool IsPolite
    {
        get { return false; }
    }

    public bool CanBePaused
    {
        get { return false; }
    }

    public Targetable Source
    {
        get { return this.Targetable; }
    }

    public Model Model
    {
        get { return this.Controller.Model; }
    }

    public EffectSet EffectSet
    {
        get { return this.Controller.EffectSet; }
    }

    public CombatSourceInfo CombatSourceInfo
    {
        get { return CombatUtils.GetCombatSourceInfo(this.Source, m_combatSource); }
    }

    CombatCategory ICombatEffectContainer.Category
    {
        get { return CombatCategory.Ability; }
    }

    CombatStage ICombatEffectContainer.Stage
    {
        get { return CombatStage.Start; }
    }

    public bool IsBlockable
    {
        get { return m_isBlockable; }
    }

    public bool IsInterceptable
    {
        get { return m_isInterceptable; }
    }

    public bool IgnoreBlock
    {
        get { return false; }
    }

    /// <summary>
    /// Collects CombatEffect children of m_effects, or of this transform when it is unset, on first
    /// access only, so children added later are not seen.
    /// </summary>
    public CombatEffect[] CombatEffects
    {
        get
        {
            if (m_cachedCombatEffects == null)
            {
                m_cachedCombatEffects = (m_effects != null ? m_effects : this.transform).GetChildren<CombatEffect>().ToArray();
            }
            return m_cachedCombatEffects;
        }
    }

    public ICombatEffectContainer Container
    {
        get { return this; }
    }

    public bool IsPushBack
    {
        get { return false; }
    }

    private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
    {
        // Events from other animator states are ignored, as are unrecognised string parameters.
        if (!a_animatorEvents.IsEventFromState(m_animation, a_animationEvent))
        {
            return;
        }

        switch (a_animationEvent.stringParameter)
        {
            case "parry":
                {
                    this.OnParryWindowOpen();
                    break;
                }

            case "antic_start":
                {
                    this.OnStartAntic();
                    break;
                }

            case "antic_stop":
                {
                    this.OnStopAntic();
                    break;
                }
        }
    }

    private void OnParryWindowOpen()
    {
        // The parry window opens only when the dash targets the player, and ParryTime then exposes
        // m_parryTime.
        if (m_target != Player.Instance.PlayerController.Targetable)
        {
            return;
        }

        m_parryTime = Time.time;

        CombatUtils.StartMeleeEffect(this.EffectSet, this.Model, false);
        this.Model.FindAttachNode("parry").localPosition += new Vector3(0.0f, m_parryOffset, 0.0f);
    }

    private void OnParryWindowClose()
    {
        // The guard on m_parryTime means the node offset is subtracted only after it was added.
        if (m_parryTime != null)
        {
            CombatUtils.StopMeleeEffect(this.EffectSet, this.Model, false);
            m_parryTime = null;

            this.Model.FindAttachNode("parry").localPosition -= new Vector3(0.0f, m_parryOffset, 0.0f);
        }
    }

    private void OnStartAntic()
    {
        m_isPlayingAntic = true;
        StartCoroutine(this.PlayAntic());
    }

    private void OnStopAntic()
    {
        m_isPlayingAntic = false;
    }

    /// <summary>
    /// Keeps the animator slowed until antic_stop clears the flag, while Move scales its clock by
    /// the same factor so movement stays in step with the animation.
    /// </summary>
    private IEnumerator PlayAntic()
    {
        this.Animator.SetGlobalSpeed(m_anticSpeed);
        while (m_isPlayingAntic)
        {
            yield return null;
        }

        this.Animator.SetGlobalSpeed(1.0f);
    }
}
