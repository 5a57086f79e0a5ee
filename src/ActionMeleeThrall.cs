/*
 * Drives a multi-strike blink attack for an AI actor. Begin freezes navigation, subscribes to
 * animator events and root motion, and sets the strike count, and the animator then paces the
 * action through named events. Each "next_attack" event hides the actor and starts a delayed
 * Teleport coroutine that picks a target, places the actor beside it and shows it again, while
 * "hit" events apply the hit combat effects to that target. When strikes run out or no target is
 * found, the actor returns to its starting pose, and leaving the out animation calls Complete,
 * which restores the navigation, animation and hit-ignore state Begin changed. The class is also
 * its own ICombatEffectContainer, with m_appliedEffect choosing which effect set it exposes.
 */
using Fentera.Cameras;
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

public class ActionMeleeThrall : Fentera.Action, IActionAICombat, ICombatEffectContainer
{
    /// <summary>
    /// Distance from the target, along a chosen angle, at which Teleport tries to place the actor.
    /// </summary>
    [SerializeField]
    private float m_idealSeparation = 1.0f;

    [SerializeField]
    private string m_animationTag = "Blitz";
    [SerializeField]
    private string m_animationIn = "BlitzIn";
    [SerializeField]
    private string m_animationAttack = "BlitzAttack";
    [SerializeField]
    private string m_animationOut = "BlitzOut";

    [SerializeField]
    private string m_disappearEffect = "disappear";
    [SerializeField]
    private string m_reappearEffect = "reappear";
    [SerializeField]
    private string m_disappearAttackEffect = "disappear_attack";
    [SerializeField]
    private string m_reappearAttackEffect = "reappear_attack";

    /// <summary>
    /// Strikes before returning home; brimstone thralls use m_brimstoneAttackCount instead.
    /// </summary>
    [SerializeField]
    private int m_standardAttackCount = 3;
    [SerializeField]
    private int m_brimstoneAttackCount = 5;

    /// <summary>
    /// Parents searched for the CombatEffect children used for hits and for the brimstone
    /// self-effect; when unset, the action's own transform is searched.
    /// </summary>
    [SerializeField]
    private Transform m_effects;
    [SerializeField]
    private Transform m_brimstoneEffects;

    [SerializeField]
    private CombatSource m_combatSource;

    /// <summary>
    /// Yaw offsets in degrees from the flattened camera forward, tried in random order when placing
    /// the actor around a target.
    /// </summary>
    [SerializeField]
    private float[] m_potentialAttackAngles;

    /// <summary>
    /// Seconds the actor stays hidden between disappearing and reappearing.
    /// </summary>
    [SerializeField]
    private float m_teleportDelay = 0.5f;

    [SerializeField]
    private bool m_isBlockable = true;

    [SerializeField]
    private bool m_isInterceptable = true;

    private AIController m_controller;
    private NavMeshAgent m_navMeshAgent;
    private Targetable m_targetable;
    /// <summary>
    /// Struck targets ordered from least to most recently attacked; FindNextTarget uses this order
    /// to prefer fresh targets.
    /// </summary>
    private List<Targetable> m_attackTargets = new List<Targetable>();

    private Targetable m_target;
    private Vector3 m_originPosition;
    private Quaternion m_originRotation;
    private ObstacleAvoidanceType m_navObstacleAvoidanceType;
    /// <summary>
    /// Selects the set CombatEffects returns; stays at Hit except briefly inside Begin.
    /// </summary>
    private Effect m_appliedEffect;
    private int m_navAvoidancePriority;
    private int m_attacksRemaining;
    private float m_navBaseOffset;

    /// <summary>
    /// Lets OnReappear restore only what OnDisappear actually changed.
    /// </summary>
    private bool m_hasDisappeared;
    /// <summary>
    /// Limits OnHit to one application per strike; cleared on each teleport and in Complete.
    /// </summary>
    private bool m_hasHit;

    private CombatEffect[] m_cachedBrimstoneCombatEffects;
    private CombatEffect[] m_cachedHitCombatEffects;

    private AIController Controller { get { return m_controller; } }
    private AnimatorProxy Animator { get { return Controller.Animator; } }

    private NavMeshAgent NavMeshAgent { get { return m_navMeshAgent; } }
    private Targetable Targetable { get { return m_targetable; } }

    /// <summary>
    /// True only when the AI's spawner card has Brimstone rarity; any missing link in the chain
    /// yields false.
    /// </summary>
    private bool IsBrimstone { get
        {
            var ai = m_controller.GetComponent<AI>();
            return ai != null && ai.Spawner != null && ai.Spawner.Card != null && ai.Spawner.Card.Rarity == CardRarity.Brimstone;
        }
    }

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

        // Incremented here and decremented in Complete; the two must stay paired.
        m_controller.IgnoreHits++;

        // NavMesh
        var meshAgent = NavMeshAgent;
        // Pinning the destination and stopping the agent keeps navigation from moving the actor;
        // movement comes from root motion and teleports instead.
        meshAgent.SetDestination(Actor.transform.position);
        meshAgent.isStopped = true;

        // Saved so Complete can put back the avoidance settings changed below.
        m_navObstacleAvoidanceType = meshAgent.obstacleAvoidanceType;
        m_navAvoidancePriority = meshAgent.avoidancePriority;

        meshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        meshAgent.avoidancePriority = 99;

        // Animation
        var animator = Animator;
        // Leaving the out state ends the action through OnAnimationOutExit.
        animator.SetStateExitedDelegate(m_animationOut, OnAnimationOutExit);
        animator.Trigger(m_animationIn);

        // Animation Events
        var animatorEvents = AnimatorEvents.Get(animator);
        animatorEvents.OnAnimationEvent += OnAnimationEvent;

        // Animation Move
        AnimatorMove animatorMove = animator.Animator.GetComponent<AnimatorMove>();
        animatorMove.OnMove += OnDeltaMove;

        // Attack count
        bool isBrimstone = IsBrimstone;
        // With the default counts, a brimstone thrall strikes 5 times and any other 3.
        m_attacksRemaining = !isBrimstone ? m_standardAttackCount : m_brimstoneAttackCount;

        var actorTransform = ActorTransform;
        m_originPosition = actorTransform.position;
        m_originRotation = actorTransform.rotation;

        if (isBrimstone)
        {
            // Switched to Brimstone only for this call so CombatEffects hands the brimstone set to
            // CombatEffect.Apply, aimed at the actor itself, then switched back so later hits use
            // the hit set.
            m_appliedEffect = Effect.Brimstone;

            CombatEffect.Apply(this, new CombatTarget(m_controller.Targetable), ActorTransform);

            m_appliedEffect = Effect.Hit;
        }

        return true;
    }

    public override bool Process()
    {
        if(!base.Process())
        {
            return false;
        }

        // Refreshed every update so animation speed follows the controller's current attack speed.
        Animator.SetFloat(UnityEngine.Animator.StringToHash("AttackSpeed"), m_controller.CalculateAttackSpeed());

        return true;
    }

    public override void Complete()
    {
        // Runs first so an action ended mid-teleport gets its visibility, indicators and agent
        // base offset back.
        OnReappear();

        m_controller.IgnoreHits--;

        var meshAgent = NavMeshAgent;
        meshAgent.obstacleAvoidanceType = m_navObstacleAvoidanceType;
        meshAgent.avoidancePriority = m_navAvoidancePriority;

        var animator = Animator;
        animator.SetStateExitedDelegate(m_animationOut, null);

        var animatorEvents = AnimatorEvents.Get(animator);
        animatorEvents.OnAnimationEvent -= OnAnimationEvent;

        AnimatorMove animatorMove = animator.Animator.GetComponent<AnimatorMove>();
        animatorMove.OnMove -= OnDeltaMove;

        m_attackTargets.Clear();
        m_target = null;

        m_hasHit = false;

        // Stops a pending Teleport so it cannot move the actor after the action ends.
        StopAllCoroutines();

        base.Complete();
    }

    private void OnAnimationOutExit(AnimatorStateInfo? a_stateInfo)
    {
        Complete();
    }

    private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
    {
        // Events from states without m_animationTag are ignored.
        if(!a_animatorEvents.IsEventFromState(m_animationTag, a_animationEvent))
        {
            return;
        }

        string eventName = a_animationEvent.stringParameter;

        switch(eventName)
        {
            case "hit":
                OnHit();
                break;

            case "next_attack":
                // True when the event fires from the in state, which selects the plain disappear
                // effect instead of the attack one.
                OnNextAttack(a_animatorEvents.IsEventFromState(m_animationIn, a_animationEvent));
                break;
        }
    }

    private void OnDeltaMove(Vector3 a_deltaPosition, Quaternion a_deltaRotation)
    {
        // Only the root-motion position delta is applied; rotation deltas are dropped.
        ActorTransform.position += a_deltaPosition;
    }

    private void OnHit()
    {
        if (m_hasHit) return;
        m_hasHit = true;

        CombatEffect.Apply(this, new CombatTarget(m_target), ActorTransform);
    }

    private void OnNextAttack(bool a_firstAttack)
    {
        OnDisappear(a_firstAttack);

        // StartCoroutine runs Teleport up to its first yield at once, so Teleport reads
        // m_attacksRemaining before the decrement below. With 3 strikes, the events see 3, 2 and 1
        // and go to targets; the fourth sees 0 and sends the actor home.
        StartCoroutine(Teleport());

        --m_attacksRemaining;
    }

    private void OnDisappear(bool a_firstAttack)
    {
        m_hasDisappeared = true;
        string animatorEffect = !a_firstAttack ? m_disappearAttackEffect : m_disappearEffect;

        if(!string.IsNullOrEmpty(animatorEffect))
        {
            m_controller.EffectSet.Trigger(animatorEffect, m_controller.Model);
        }

        m_targetable.Hidden = true;

        m_navBaseOffset = m_navMeshAgent.baseOffset;
        // Sinks the agent far below its usual height while hidden; the old offset is kept for
        // OnReappear.
        m_navMeshAgent.baseOffset = -1000.0f;

        m_controller.SetIndicatorsVisible(false);
    }

    private void OnReappear()
    {
        if(!m_hasDisappeared)
        {
            return;
        }

        m_hasDisappeared = false;
        m_controller.Targetable.Hidden = false;

        m_navMeshAgent.baseOffset = m_navBaseOffset;

        m_controller.SetIndicatorsVisible(true);

        // Uses the attack reappear effect when arriving at a target, the plain one when returning
        // home or completing without a target.
        string animatorEffect = m_target == null ? m_reappearEffect : m_reappearAttackEffect;

        if(!string.IsNullOrEmpty(animatorEffect))
        {
            m_controller.EffectSet.Trigger(animatorEffect, m_controller.Model);
        }
    }

    /// <summary>
    /// Picks the next target in stages (attackable enemies, then those on screen, then those
    /// without armor), falling back to the previous stage whenever a filter leaves nothing.
    /// </summary>
    private Targetable FindNextTarget()
    {
        var allPotentialTargets = new List<Targetable>();

        var playerTargetable = Targetable;

        foreach(var target in playerTargetable.EnumerateAll(playerTargetable.GetEnemyTeams()))
        {
            // Must be attackable now.
            if(!playerTargetable.CanAttack(target))
            {
                continue;
            }

            if(target.IgnoreTargeting)
            {
                continue;
            }

            allPotentialTargets.Add(target);
        }

        var potentialTargetsInFrustum = new List<Targetable>();

        for (int i = 0; i < allPotentialTargets.Count; i++)
        {
            Targetable potentialTarget = allPotentialTargets[i];

            // Zero-size bounds test only the target's pivot point against the camera frustum.
            var frustumBounds = new Bounds(potentialTarget.transform.position, Vector3.zero);
            if (PlayerCamera.Instance.IsWithinFrustum(frustumBounds))
            {
                potentialTargetsInFrustum.Add(potentialTarget);
            }
        }

        if(potentialTargetsInFrustum.Count == 0)
        {
            // No targets in frustum, add all.
            potentialTargetsInFrustum.AddRange(allPotentialTargets);
        }

        var potentialTargetsUnarmored = new List<Targetable>();

        for(int i = 0; i < potentialTargetsInFrustum.Count;++i)
        {
            var potentialTarget = potentialTargetsInFrustum[i];
            var model = potentialTarget.Controller;
            // A target counts as unarmored when it has no controller or an empty Armor collection.
            if ((model == null) || (model.Armor.Count == 0))
            {
                potentialTargetsUnarmored.Add(potentialTarget);
            }
        }

        if (potentialTargetsUnarmored.Count == 0)
        {
            potentialTargetsUnarmored.AddRange(potentialTargetsInFrustum);
        }

        // With several candidates, the list is shuffled, then each history entry is moved to the
        // end in history order. Example: shuffled [B, A, C] with history [A, B] becomes [B, C, A],
        // then [C, A, B], so never-attacked C is chosen, and among attacked targets the least
        // recent ranks first.
        if(potentialTargetsUnarmored.Count > 1)
        {
            // Shuffle list.
            potentialTargetsUnarmored.Shuffle();

            // Shunt already attacked targetables to the end of the list so we attack new targets.
            for(int i = 0;i < m_attackTargets.Count; ++i)
            {
                Targetable attackedTarget = m_attackTargets[i];
                int targetableIndex = potentialTargetsUnarmored.IndexOf(attackedTarget);
                if (targetableIndex == -1) continue;

                potentialTargetsUnarmored.RemoveAt(targetableIndex);
                potentialTargetsUnarmored.Add(attackedTarget);
            }
        }

        // Null when no enemy is attackable.
        return potentialTargetsUnarmored.FirstOrDefault();
    }

    [DebuggerHidden]
    private IEnumerator Teleport()
    {
        // Read before the yield, and thus before OnNextAttack decrements the count.
        bool moreAttacks = m_attacksRemaining > 0;
        var wait = new WaitForSeconds(m_teleportDelay);

        yield return wait;

        // A null target, from no strikes left or no candidate, sends the actor back to its origin.
        m_target = moreAttacks ? FindNextTarget() : null;
        m_hasHit = false;

        Vector3 position;
        Quaternion rotation;
        if(m_target != null)
        {
            // Remove then Add moves the target to the end of the history as the most recent.
            m_attackTargets.Remove(m_target);
            m_attackTargets.Add(m_target);

            Animator.Trigger(m_animationAttack);

            var targetTransform = m_target.transform;
            Vector3 targetPosition = targetTransform.position;

            // Fallback pose when no angle gives a clear spot: the target's own position and
            // rotation.
            position = targetPosition;
            rotation = targetTransform.rotation;

            var cameraTransform = PlayerCamera.Instance.transform;
            // Flattening to the ground plane makes each angle a pure yaw offset around the target
            // as seen from the camera.
            var cameraForward = cameraTransform.forward;
                cameraForward.y = 0.0f;
                cameraForward.Normalize();
            var cameraRotation = Quaternion.LookRotation(cameraForward);

            var angles = new List<float>(m_potentialAttackAngles);
                angles.Shuffle();

            for(int i = 0;i < angles.Count;++i)
            {
                float angle = angles[i];
                var rotationOffset = cameraRotation * Quaternion.Euler(0.0f, angle, 0.0f);
                var headOn = rotationOffset * Vector3.forward;

                // Example: angle 0 and separation 1 place the actor one unit beyond the target
                // along the camera's view, turned back toward it. NavMesh.Raycast returns true
                // when the navmesh line from the target is blocked, so the first shuffled angle
                // with a clear line wins.
                var endPosition = targetPosition + headOn * m_idealSeparation;
                if(!NavMesh.Raycast(targetPosition,endPosition,out NavMeshHit unusedHit, m_navMeshAgent.areaMask))
                {
                    position = endPosition;
                    rotation = Quaternion.LookRotation(-headOn);

                    break;
                }
            }
        }
        else
        {
            Animator.Trigger(m_animationOut);

            position = m_originPosition;
            rotation = m_originRotation;
        }

        m_controller.Teleport(null, position, rotation);

        // Shows the actor again only after it has been moved into place.
        OnReappear();

        yield break;
    }

    private enum Effect
    {
        Hit,
        Brimstone
    }

    #region ICombatEffectContainer implementation

    public bool IsPolite
    {
        get { return false; }
    }

    public Targetable Source
    {
        get { return Targetable; }
    }

    public Model Model
    {
        get { return Controller.Model; }
    }

    public EffectSet EffectSet
    {
        get { return Controller.EffectSet; }
    }

    public CombatSourceInfo CombatSourceInfo
    {
        get { return CombatUtils.GetCombatSourceInfo(Source, m_combatSource); }
    }

    CombatCategory ICombatEffectContainer.Category
    {
        get { return CombatCategory.Ability; }
    }

    CombatStage ICombatEffectContainer.Stage
    {
        get { return CombatStage.Start; }
    }

    public bool IsBlockable { get { return m_isBlockable; } }
    public bool IsInterceptable { get { return m_isInterceptable; } }
    public bool IgnoreBlock { get { return false; } }

    public CombatEffect[] CombatEffects
    {
        get
        {
            // Each set is gathered from children on first use and cached for the rest of the
            // component's life.
            switch (m_appliedEffect)
            {
                case Effect.Brimstone:

                    if (m_cachedBrimstoneCombatEffects == null)
                    { m_cachedBrimstoneCombatEffects = ObjectUtils.GetChildren<CombatEffect>(m_brimstoneEffects != null ? m_brimstoneEffects : transform).ToArray(); }

                    return m_cachedBrimstoneCombatEffects;

                case Effect.Hit:

                    if (m_cachedHitCombatEffects == null)
                    { m_cachedHitCombatEffects = ObjectUtils.GetChildren<CombatEffect>(m_effects != null ? m_effects : transform).ToArray(); }

                    return m_cachedHitCombatEffects;

                default: throw new NotSupportedException();
            }
        }
    }

    #endregion
}
