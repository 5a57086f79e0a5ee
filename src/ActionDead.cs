/*
 * Runs an actor's death as an Action: Begin either plays a death animation, setting hit-direction
 * parameters, snapping facing and arranging a push-back, or switches straight to physics through
 * Ragdoll, PuppetMaster or loose RagdollLink rigidbodies. Process runs each frame to apply the
 * push curve and to fire timed steps that disable the NavMeshAgent and fade out renderers.
 * Animation events from the death state fire the die effect and a delayed switch to ragdoll. The
 * timers, flags, push distance and move direction set in Begin are shared by Process, the event
 * handlers and the coroutines. Complete undoes the visible changes and subscriptions, and the
 * reanimate methods end in Complete through OnReanimated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine;
using UnityEngine.AI;
using Fentera;
using RootMotion.Dynamics;

public class ActionDead : Action {
	/// <summary>
	/// Used both as the animator trigger and as the state name OnAnimationEvent filters on;
	/// Complete resets this trigger.
	/// </summary>
	[SerializeField] private string m_animation = "Death";
	/// <summary>
	/// Strength of the world-forward impulse given to the Ragdoll when an animation event switches
	/// to ragdoll.
	/// </summary>
	[SerializeField] private float m_animationRagdollImpulseStrength = 400f;
	/// <summary>
	/// Chooses both the rotation snap in Begin and the HitDirection angle from ClampAngleToFacing.
	/// </summary>
	[SerializeField] private ActionHit.Facing m_facing = ActionHit.Facing.FrontOrBack;
	/// <summary>
	/// When true, Begin only stops the agent in place and Process never applies the push-back.
	/// </summary>
	[SerializeField] private bool m_ignoreMoving = true;
	/// <summary>
	/// When true, root motion moves the actor through the agent or transform; when false it moves
	/// only the model's animator transform, and a finisher disables the agent at once.
	/// </summary>
	[SerializeField] private bool m_applyDeltaMoveToActor = false;
	/// <summary>
	/// Base push-back length; the last hit's Push is added to it in Begin.
	/// </summary>
	[SerializeField] private float m_distance = 1f;
	[SerializeField] private float m_duration = 0.5f;
	/// <summary>
	/// Maps progress to a share of the push distance; its value is clamped to 0..1 before use.
	/// </summary>
	[SerializeField] private AnimationCurve m_translationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	[SerializeField] private string m_dieEffect = null;
	/// <summary>
	/// Zero or negative falls back to 1 second after Begin.
	/// </summary>
	[SerializeField] private float m_turnOffNavmeshTimeOverride = 0f;
	/// <summary>
	/// Only read when there is no Ragdoll; zero or negative falls back to 2.5 seconds.
	/// </summary>
	[SerializeField] private float m_hideRenderersTime = 0f;
	/// <summary>
	/// Attach node names deactivated in Begin and reactivated in Complete.
	/// </summary>
	[SerializeField] private string[] m_attachmentsToHide;

	private Ragdoll m_ragdoll = null;
	private PuppetMaster m_puppetMaster = null;
	private ModelTint m_modelTint = null;
	public Ragdoll Ragdoll { get { return m_ragdoll; } }
	public bool IsRagdollActive { get { return m_ragdoll.IsActive; } }
	/// <summary>
	/// These properties call GetComponent on each access; Start caches the controller and agent.
	/// </summary>
	private Controller Controller { get { return Actor.GetComponent<Controller>(); } }
	private Targetable Targetable { get { return Actor.GetComponent<Targetable>(); } }
	private Destroyable Destroyable { get { return Actor.GetComponent<Destroyable>(); } }
	private NavMeshAgent NavMeshAgent { get { return Actor.GetComponent<NavMeshAgent>(); } }
	private NavMeshAgent m_navMeshAgent = null;
	/// <summary>
	/// Null means not scheduled or already handled; Process clears each one when it fires.
	/// </summary>
	private float? m_turnOffNavMeshTime = null;
	private float? m_turnOffRenderersTime = null;
	/// <summary>
	/// Begin time, the origin for push-back progress.
	/// </summary>
	private float m_time = 0f;
	private Vector3 m_direction = Vector3.zero;
	private Vector3 m_moveDirection = Vector3.zero;
	private bool m_isFinisher = false;
	private bool m_hasAnimatorMove = false;
	private Controller m_controller = null;
	private float m_pushDistance = 0f;
	/// <summary>
	/// Distance already applied, so MoveToProgress moves only the difference each frame.
	/// </summary>
	private float m_lastDistance = 0f;
	/// <summary>
	/// Keeps OnDropRagdollLinks to one pass per death; Complete resets it.
	/// </summary>
	private bool m_ragdollLinksDropped = false;
	private Coroutine m_ragdollCoroutine = null;
	/// <summary>
	/// Keeps the "die" effect to one firing per Begin, though OnDie is reached from several paths.
	/// </summary>
	private bool m_dieEffectFired = false;
	/// <summary>
	/// Filled by GatherRendererMaterials, faded by DitherOutMaterials, restored and cleared by
	/// ShowHiddenRenderers.
	/// </summary>
	private List<Renderer> m_hiddenRenderers = new List<Renderer>();
	private List<Material> m_hiddenMaterials = new List<Material>();

	/// <summary>
	/// Caches the physics and tint components found under the controller's model; any of them may
	/// be null and later code checks for that.
	/// </summary>
	protected override void Start() {
		base.Start();
		m_controller = Controller;
		m_ragdoll = m_controller.Model.GetComponentInChildren<Ragdoll>();
		m_puppetMaster = m_controller.Model.GetComponentInChildren<PuppetMaster>();
		m_modelTint = m_controller.Model.GetComponent<ModelTint>();
		m_navMeshAgent = NavMeshAgent;
	}

	public override bool Begin() {
		if (base.Begin() == false) {
			return false;
		}
		m_time = Time.time;
		m_lastDistance = 0f;
		m_isFinisher = false;
		m_hasAnimatorMove = false;
		m_dieEffectFired = false;
		// With the default override of 0, Process disables the agent just over 1 second after
		// Begin.
		m_turnOffNavMeshTime = Time.time + (m_turnOffNavmeshTimeOverride > 0f ? m_turnOffNavmeshTimeOverride : 1f);

		// Without a ragdoll, the renderers are hidden after a short time.
		if (m_ragdoll == null) {
			m_turnOffRenderersTime = Time.time + (m_hideRenderersTime > 0f ? m_hideRenderersTime : 2.5f);
		}

		m_controller.SetIndicatorsVisible(false);

		if (m_controller != null) {
			if (string.IsNullOrEmpty(m_dieEffect) == false) {
				m_controller.EffectSet.Trigger(m_dieEffect, m_controller.Model);
			}

			// A prone actor whose last hit was not a finisher skips the animation when it has a
			// Ragdoll or PuppetMaster, taking the physics branch; m_hasAnimatorMove then also
			// blocks the push-back.
			bool animateDeath = m_controller.AnimateDeath;
			if (m_controller.IsProne() && !m_controller.Animator.Animator.GetBool("LastHitWasFinisher")) {
				// Dead bodies need to slide backwards after so this is needed for our dead bodies
				if (m_ragdoll != null || m_puppetMaster != null) {
					animateDeath = false;
					m_hasAnimatorMove = true;
				}
			}

			if (animateDeath) {

				var animator = m_controller.Animator;

				if (animator != null && string.IsNullOrEmpty(m_animation) == false) {
					var anim = animator.Animator;
					var lastHit = m_controller.LastHitBy;
					var deltaRotation = m_controller.LastHitByDirection;
					if (anim != null) {
						// Root motion deltas arrive through OnDeltaMove; Complete unsubscribes
						// only when AnimateDeath is true.
						var animatorMove = anim.GetComponent<AnimatorMove>();
						if (animatorMove != null) {
							animatorMove.OnMove += OnDeltaMove;
							m_hasAnimatorMove = true;
						}

						// Defaults kept when the last hit has no Effect: straight-on and vertical
						// 1.
						animator.SetFloat (Animator.StringToHash ("HitDirection"), 0f);
						animator.SetFloat (Animator.StringToHash ("HitDirectionVertical"), 1f);
					}

					if (lastHit.Effect != null && anim != null) {
						var stimulus = new StimulusHit (lastHit.Effect, deltaRotation);
						var angle = stimulus.CalculateAngle (ActorTransform, m_facing != ActionHit.Facing.Ignore);
						var vertical = 1f;
						if (stimulus.Effect != null) {
							vertical = stimulus.CalculateVerticalDirection ();
						}
						// The hit direction is flattened to the ground plane; ClampAngleToFacing
						// may turn m_moveDirection 20 degrees toward the hit side.
						var direction = lastHit.Direction;
						direction.y = 0f;
						direction.Normalize ();
						m_moveDirection = direction;
						angle = ClampAngleToFacing (angle, stimulus.Effect.Direction, direction);
						// For example a distance of 1 and a Push of 0.5 give 1.5 units of
						// push-back.
						m_pushDistance = m_distance + lastHit.Effect.Impulse.Push;
						animator.SetFloat (Animator.StringToHash ("HitDirection"), angle);
						animator.SetFloat (Animator.StringToHash ("HitDirectionVertical"), vertical);

						m_isFinisher = anim.GetBool ("LastHitWasFinisher");
						// A finisher hide time replaces any earlier renderer timer, even when a
						// Ragdoll exists.
						if( m_isFinisher && m_controller.FinisherHideRenderersTime > 0f ) {
							m_turnOffRenderersTime = Time.time + m_controller.FinisherHideRenderersTime;
						}

						if( m_isFinisher && !m_applyDeltaMoveToActor ) {
							m_navMeshAgent.enabled = false;
						}

						var actorTransform = ActorTransform;
						// Front looks into the hit, Back looks along it; FrontOrBack takes the
						// finisher's FinisherDirection (nonzero means back) or else whichever
						// rotation is nearer the current one, a tie going to front.
						if (m_facing != ActionHit.Facing.Ignore) {
							var targetRotation = ActorTransform.rotation;
							var lookRotationFront = Quaternion.LookRotation (-direction);
							var lookRotationBack = Quaternion.LookRotation (direction);

							switch (m_facing) {
								case ActionHit.Facing.Front:
									targetRotation = lookRotationFront;
									break;
								case ActionHit.Facing.Back:
									targetRotation = lookRotationBack;
									break;
								case ActionHit.Facing.FrontOrBack:
									if (m_isFinisher) {
										float FinisherDirection = anim.GetFloat ("FinisherDirection");
										targetRotation = FinisherDirection != 0f ? lookRotationBack : lookRotationFront;
									} else {
										float angleBetweenFront = Mathf.Abs (Quaternion.Angle (targetRotation, lookRotationFront));
										float angleBetweenBack = Mathf.Abs (Quaternion.Angle (targetRotation, lookRotationBack));
										targetRotation = angleBetweenFront > angleBetweenBack ? lookRotationBack : lookRotationFront;
									}
									break;
							}

							if (actorTransform.rotation != targetRotation) {
								actorTransform.rotation = targetRotation;
							}
						}
					}

					// Subscribing here lets the state's events call OnDie, OnRagdoll or
					// OnHideRenderGroup.
					animator.Trigger(m_animation);
					AnimatorEvents.Get(animator).OnAnimationEvent += OnAnimationEvent;
				}
			}
			else {
				// Momentum is zero without an effect; with Override the pitch/yaw/roll rotation
				// aims world forward, otherwise it turns the hit direction, and either way it is
				// scaled by Strength.
				var momentum = Vector3.zero;
				var lastHit = m_controller.LastHitBy;
				if (lastHit.Effect != null) {
					var impulse = lastHit.Effect.Impulse;
					var impulseRotation = Quaternion.Euler(impulse.Pitch, impulse.Yaw, impulse.Roll);
					if (impulse.Override) {
						momentum = impulseRotation * Vector3.forward * impulse.Strength;
					}
					else {
						momentum = impulseRotation * lastHit.Direction * impulse.Strength;
					}
				}

				if (m_ragdoll != null) {
					m_ragdoll.SwitchToRagdoll (lastHit.Position, momentum, false);
				}

				if (m_puppetMaster != null) {
					// Uses the controller's AnimateDeath, not the local flag: a prone death with
					// AnimateDeath true blends in 0 seconds with an impulse, otherwise over 0.3
					// seconds without one.
					bool applyImpulse = m_controller.AnimateDeath;
					StartCoroutine (SwitchToPuppetMaster (m_puppetMaster, applyImpulse ? 0f : 0.3f, applyImpulse, lastHit.Position, momentum));
				}
				else {
					// Without a PuppetMaster each RagdollLink rigidbody becomes dynamic with its
					// colliders enabled, whether or not a Ragdoll was switched above.
					var ragdollLinks = m_controller.Model.GetComponentsInChildren<RagdollLink>();
					foreach (var link in ragdollLinks) {
						var rb = link.GetComponent<Rigidbody>();
						var colliders = link.GetComponents<Collider>();
						rb.isKinematic = false;
						rb.interpolation = RigidbodyInterpolation.Interpolate;
						foreach (var col in colliders) {
							col.enabled = true;
						}
					}
				}

				// Clearing the timer stops Process from touching the agent again.
				if (m_navMeshAgent != null) {
					m_turnOffNavMeshTime = default(float?);
					m_navMeshAgent.enabled = false;
				}

				OnDie();
			}
		}

		// Root-motion or non-moving deaths just stop the agent where it stands.
		if (m_ignoreMoving || m_hasAnimatorMove) {
			if (m_navMeshAgent != null && m_navMeshAgent.isActiveAndEnabled) {
				m_navMeshAgent.SetDestination(ActorTransform.position);
				m_navMeshAgent.isStopped = true;
			}
		}
		else {
			var actorTransform = ActorTransform;

			// This replaces any m_moveDirection set above, so the push-back runs straight behind
			// the actor as it now faces.
			m_direction = actorTransform.forward * -1f;
			m_direction.y = 0f;
			m_direction.Normalize();
			m_moveDirection = m_direction;

			m_navMeshAgent.SetDestination(actorTransform.position);
			m_navMeshAgent.isStopped = true;
		}

		Destroyable.OnActorDie();

		if(m_modelTint != null) {
			m_modelTint.Tint(true);
		} 

		HideAttachments();

		return true;
	}

	public override bool Process() {
		if (base.Process() == false) {
			return false;
		}

		// For example with a 0.5 second duration, 0.25 seconds after Begin gives 0.5; later values
		// pass 1 and rely on the curve clamp.
		var progress = (Time.time - m_time) / m_duration;
		var actorTransform = ActorTransform;

		// Push-back runs only without root motion and not for finishers.
		if (m_ignoreMoving == false && m_isFinisher == false && m_hasAnimatorMove == false) {
			MoveToProgress (progress);
		}
		if (m_turnOffNavMeshTime.HasValue && Time.time > m_turnOffNavMeshTime.Value) {
			m_turnOffNavMeshTime = default(float?);
			if (m_navMeshAgent != null) {
				m_navMeshAgent.enabled = false;
			}
		}
		if( m_turnOffRenderersTime.HasValue && Time.time > m_turnOffRenderersTime.Value) {
			m_turnOffRenderersTime = default(float?);
			GatherRendererMaterials();
			// Stops every coroutine on this component, including a pending ragdoll delay or puppet
			// blend, before the fade starts.
			StopAllCoroutines();
			StartCoroutine(DitherOutMaterials());
		}

		return true;
	}

	/// <summary>
	/// With a push of 1.5 and a linear curve, progress 0.4 gives 0.6; if 0.4 was applied last
	/// frame, the actor moves 0.2 this frame.
	/// </summary>
	private void MoveToProgress(float a_progress) {
		var distance = Mathf.Clamp01(m_translationCurve.Evaluate(a_progress)) * m_pushDistance;
		var deltaDistance = distance - m_lastDistance;

		if (deltaDistance != 0f) {
			var deltaPosition = m_moveDirection * deltaDistance;
			if (m_navMeshAgent.isActiveAndEnabled) {
				m_navMeshAgent.Move(deltaPosition);
			}
			else {
				ActorTransform.position += deltaPosition;
			}
		}

		m_lastDistance = distance;
	}

	/// <summary>
	/// Enables the fade keyword, then raises _FadeoutStrength from 0 to 1 over 1 second, one step
	/// per frame after the first yield; at the end it disables the renderers and the PuppetMaster.
	/// </summary>
	private IEnumerator DitherOutMaterials() {
		for (int i = 0; i < m_hiddenMaterials.Count; i++) {
			m_hiddenMaterials[i].EnableKeyword("FADEOUT_ON");
		}

		float time = Time.time;
		float duration = 1f;
		float percentage = 0f;

		while (percentage < 1f){
			yield return null;

			percentage = Mathf.Clamp01((Time.time - time) / duration);
			
			for (int i = 0; i < m_hiddenMaterials.Count; i++) {
				m_hiddenMaterials[i].SetFloat("_FadeoutStrength", percentage);
			}
		}

		for(int i=0; i<m_hiddenRenderers.Count; i++) {
			m_hiddenRenderers[i].enabled = false;
		}
		if( m_puppetMaster != null ) {
			m_puppetMaster.mode = PuppetMaster.Mode.Disabled;
		}
	}

	/// <summary>
	/// Collects only active mesh and skinned renderers under the controller; Renderer.materials
	/// gives per-renderer instances, so the fade touches only this actor.
	/// </summary>
	private void GatherRendererMaterials() {
		m_hiddenRenderers.Clear();
		m_hiddenRenderers.AddRange(m_controller.GetComponentsInChildren<MeshRenderer>(false));
		m_hiddenRenderers.AddRange(m_controller.GetComponentsInChildren<SkinnedMeshRenderer>(false));

		m_hiddenMaterials.Clear();
		for(int i=0; i<m_hiddenRenderers.Count; i++) {
			m_hiddenMaterials.AddRange(m_hiddenRenderers[i].materials);
		}
	}

	/// <summary>
	/// Stops the fade, re-enables renderers and drops the keyword; the lists are cleared so a
	/// second call does nothing.
	/// </summary>
	private void ShowHiddenRenderers() {
		StopAllCoroutines();

		for(int i=0; i<m_hiddenRenderers.Count; i++) {
			m_hiddenRenderers[i].enabled = true;
		}
		for(int i=0; i<m_hiddenMaterials.Count; i++) {
			m_hiddenMaterials[i].DisableKeyword("FADEOUT_ON");
		}

		m_hiddenRenderers.Clear();
		m_hiddenMaterials.Clear();
	}

	/// <summary>
	/// Undoes Begin's visible changes before the base Complete; removing a handler that was never
	/// added is harmless.
	/// </summary>
	public override void Complete() {
		ShowAttachments();
		ShowHiddenRenderers();

		m_controller.SetIndicatorsVisible(true);
		m_ragdollLinksDropped = false;

		if (m_navMeshAgent != null) {
			m_navMeshAgent.enabled = true;
		}

		if (m_controller != null) {
			if (m_controller.AnimateDeath) {
				var animator = m_controller.Animator;
				if (animator != null && animator.Animator != null) {
					var animatorMove = animator.Animator.GetComponent<AnimatorMove>();
					if (animatorMove != null) {
						animatorMove.OnMove -= OnDeltaMove;
					}
				}

				if (animator != null && string.IsNullOrEmpty(m_animation) == false) {
					AnimatorEvents.Get(animator).OnAnimationEvent -= OnAnimationEvent;
					animator.ResetTrigger(m_animation);
				}
			}
		}

		Destroyable.OnActorResurrect();
		// Cancels any pending Invoke calls on this component.
		CancelInvoke();

		base.Complete();
	}

	/// <summary>
	/// With a Ragdoll, reanimation finishes later through the OnReanimated callback; without one,
	/// the PuppetMaster and links are restored and OnReanimated runs at once.
	/// </summary>
	public void Reanimate() {
		ShowHiddenRenderers();

		m_controller.EffectSet.Trigger("reanimate_start", m_controller.Model, null);
		if (Voice.Instance != null) {
			Voice.Instance.PostTrigger(Voice.Trigger.ActorReanimate);
		}

		if (m_ragdoll != null) {
			m_ragdoll.ReanimateFromRagdoll(OnReanimated);
			TriggerRagdollReanimateStartEffects();
		}
		else {
			if (m_puppetMaster != null) {
				m_puppetMaster.mode = PuppetMaster.Mode.Disabled;
			}

			var animator = m_controller.Model.AnimatorProxy.Animator;
			if (animator != null) {
				animator.enabled = true;
			}

			foreach (var link in m_controller.Model.GetComponentsInChildren<RagdollLink>()) {
				link.CompleteReanimate();
			}

			OnReanimated();
		}

		if (m_modelTint != null) {
			m_modelTint.Tint(false);
		}
	}

	/// <summary>
	/// Manual reanimation needs a Ragdoll: call Begin, then Process with progress repeatedly, then
	/// Complete or Cancel.
	/// </summary>
	public void BeginManualReanimate() {
		m_controller.EffectSet.Trigger("reanimate_start", m_controller.Model, null);
		m_ragdoll.BeginReanimate();
		TriggerRagdollReanimateStartEffects();
		if (m_modelTint != null) {
			m_modelTint.Tint(false);
		}
	}

	public void ProcessManualReanimate(float a_progress) {
		m_ragdoll.ProcessReanimate(a_progress);
	}

	public void CompleteManualReanimate() {
		m_ragdoll.CompleteReanimate();
		Destroyable.ManualReanimate();
		OnReanimated();
	}

	/// <summary>
	/// Returns the body to ragdoll state and restores the death tint removed in
	/// BeginManualReanimate.
	/// </summary>
	public void CancelManualReanimate() {
		m_ragdoll.CancelReanimate();
		if (m_modelTint != null) {
			m_modelTint.Tint(true);
		}
	}

	/// <summary>
	/// Effect names are built as "reanimate_" + label + "_start"; bodies with no label are skipped.
	/// </summary>
	private void TriggerRagdollReanimateStartEffects() {
		foreach (var ragdollBody in m_ragdoll.RagdollBodies) {
			if (string.IsNullOrEmpty(ragdollBody.EffectLabel) == false) {
				m_controller.EffectSet.Trigger("reanimate_" + ragdollBody.EffectLabel + "_start", ragdollBody.Model, null);
			}
		}
	}

	/// <summary>
	/// Restores full health and ends the action through Complete, which undoes the death state.
	/// </summary>
	private void OnReanimated() {
		m_controller.EffectSet.Trigger("reanimate_stop", m_controller.Model, null);
		Destroyable.HealthRatio = 1f;
		Complete();
	}

	/// <summary>
	/// Ignores events from other states; the string parameter picks the step, and "ragdoll" carries
	/// a blend duration and a random delay.
	/// </summary>
	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent) {
		if (a_animatorEvents.IsEventFromState (m_animation, a_animationEvent) == false) {
			return;
		}
		switch (a_animationEvent.stringParameter) {
		case "die":
			OnDie();
			break;
		case "ragdoll":
			OnRagdoll(a_animationEvent.floatParameter, a_animationEvent.intParameter);
			break;
		case "hiderender_character_rim":
			OnHideRenderGroup("character_rim");
			break;
		}
	}

	/// <summary>
	/// Disables the agent immediately and deactivates every renderer in the named group.
	/// </summary>
	private void OnHideRenderGroup(string a_multiAttachNode) {
		if (m_navMeshAgent != null) {
			m_turnOffNavMeshTime = default(float?);
			m_navMeshAgent.enabled = false;
		}

		var renderers = Controller.Model.FindRendererGroupRenderers(a_multiAttachNode);
		for (int i = 0; i < renderers.Count; i++) {
			renderers[i].gameObject.SetActive(false);
		}
	}

	private void OnDie() {
		if (m_dieEffectFired) {
			return;
		}

		m_dieEffectFired = true;

		var controller = Controller;
		controller.EffectSet.Trigger("die", controller.Model);
	}

	/// <summary>
	/// A new ragdoll event restarts the pending coroutine; the delay is clamped to 0..100.
	/// </summary>
	private void OnRagdoll(float a_ragdollBlendDuration, int a_ragdollDelayRandom) {
		if (m_ragdollCoroutine != null) {
			StopCoroutine(m_ragdollCoroutine);
		}
		m_ragdollCoroutine = StartCoroutine(DoRagdoll(a_ragdollBlendDuration, Mathf.Clamp(a_ragdollDelayRandom, 0, 100)));
	}

	private IEnumerator DoRagdoll(float a_ragdollBlendDuration, int a_ragdollDelayRandom) {
		OnDie();

		// The delay is counted in 1/30 second steps: a value of 60 waits a random 0 to 2 seconds.
		var ragdollDelay = UnityEngine.Random.Range(0f, (float)a_ragdollDelayRandom);
		var delayUntil = Time.time + ragdollDelay /30f;
		while (Time.time < delayUntil) {
			yield return null;
		}

		if (m_ragdoll != null) {
			m_ragdoll.SwitchToRagdoll(Targetable.AimTransform.position, Vector3.forward * m_animationRagdollImpulseStrength, true);
		}

		if (m_puppetMaster != null) {
			StartCoroutine(SwitchToPuppetMaster(m_puppetMaster, a_ragdollBlendDuration));
		}

		if (m_navMeshAgent != null) {
			m_turnOffNavMeshTime = default(float?);
			m_navMeshAgent.enabled = false;
		}

		m_ragdollCoroutine = null;
	}
	
	/// <summary>
	/// Activates the PuppetMaster, waits one frame before dropping the links and applying an
	/// optional impulse to the first muscle, then blends pinWeight from 1 to 0 with muscleWeight
	/// following down to 0.01, and finally disables the animator.
	/// </summary>
	private IEnumerator SwitchToPuppetMaster(PuppetMaster a_puppetMaster, float a_ragdollBlendDuration, bool a_applyImpulse = false, Vector3 a_position = default(Vector3), Vector3 a_impulse = default(Vector3)) {
		a_puppetMaster.UpdateHierarchies ();
		a_puppetMaster.mode = PuppetMaster.Mode.Active;

		for (int i = 0; i < a_puppetMaster.muscles.Length; i++) {
			var muscle = a_puppetMaster.muscles [i];
			muscle.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}

		yield return null;
		OnDropRagdollLinks ();

		if (a_applyImpulse) {
			var s = a_puppetMaster.muscles [0].rigidbody;
			s.AddForce (a_impulse, ForceMode.Impulse);
		}

		// Blend out pinning to make the ragdoll active
		var puppetBlendStart = Time.time;

		while (Time.time - puppetBlendStart < a_ragdollBlendDuration) {
			// For a 0.3 second blend, at 0.15 seconds pinWeight is 0.5 and muscleWeight about
			// 0.505; a zero duration skips the loop.
			float pinWeight = 1f - (Time.time - puppetBlendStart) / a_ragdollBlendDuration;
			a_puppetMaster.pinWeight = pinWeight;
			a_puppetMaster.muscleWeight = Mathf.Lerp(0.01f,1f,pinWeight);
			yield return null;
		}

		a_puppetMaster.muscleWeight = 0.01f;
		a_puppetMaster.pinWeight = 0f;

		var animator = m_controller.Model.AnimatorProxy.Animator;
		if( animator != null ) {
			animator.enabled = false;
		}
	}
	
	/// <summary>
	/// Runs once per death and only with a PuppetMaster, passing its transform to each RagdollLink.
	/// </summary>
	private void OnDropRagdollLinks() {
		if (m_ragdollLinksDropped) {
			return;
		}

		m_ragdollLinksDropped = true;

		if (m_puppetMaster != null) {
			var ragdollLinks = m_controller.Model.GetComponentsInChildren<RagdollLink> ();
			foreach (var ragdollLink in ragdollLinks) {
				ragdollLink.SwitchToRagdoll (m_puppetMaster.transform);
			}
		}
	}

	/// <summary>
	/// Splits the impulse equally among muscles, so 4 muscles get a quarter each; when pushing
	/// away, each muscle is pushed from the muscles' average position with its share of the
	/// magnitude.
	/// </summary>
	private void ApplyDeathImpulse(PuppetMaster a_puppetMaster, Vector3 a_position, Vector3 a_impulse, bool a_impulseAway) {
		var position = a_position;
		
		var muscles = a_puppetMaster.muscles;
		float impulseFraction = 1f / muscles.Length;
		
		// Apply death impulse 
		if (a_impulseAway) {
			position = Vector3.zero;
			for (int i = 0; i < muscles.Length; i++) {
				position += muscles [i].transform.position;
			}
			position /= (float)muscles.Length;
		}

		for (int i = 0; i < muscles.Length; i++) {
			var brokenRB = muscles [i].rigidbody;

			// Find the closest point on the bounds of the collider, which is the best place to add the death impulse
			Vector3 closestPoint = brokenRB.ClosestPointOnBounds(position);

			var impulse = a_impulse * impulseFraction;
			if (a_impulseAway == true) {
				impulse = (brokenRB.transform.position - position).normalized * impulse.magnitude;
			}

			brokenRB.AddForceAtPosition(impulse, closestPoint, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// Root motion moves the actor through the agent when enabled, else the transform; otherwise
	/// only the model's animator transform moves.
	/// </summary>
	private void OnDeltaMove(Vector3 a_deltaPosition, Quaternion a_deltaRotation) {
		if (m_applyDeltaMoveToActor) {
			if ( m_navMeshAgent != null && m_navMeshAgent.enabled ) {
				m_navMeshAgent.Move(a_deltaPosition);
			}
			else {
				ActorTransform.position += a_deltaPosition;
			}
		} else {
			m_controller.Model.Animator.transform.position += a_deltaPosition;
		}
	}

	/// <summary>
	/// Ignores the incoming angle unless facing is Ignore: Front gives 0, Back 180, FrontOrBack
	/// compares the rotation as it stands before Begin's snap; a straight-on result becomes -90 or
	/// 90 for side hits.
	/// </summary>
	private float ClampAngleToFacing(float a_angle, HitDirection a_hitDirection, Vector3 a_direction) {
		if (m_facing == ActionHit.Facing.Ignore) {
			return a_angle;
		}

		var actorTransform = ActorTransform;
		var targetRotation = actorTransform.rotation;
		var lookRotationFront = Quaternion.LookRotation (-a_direction);
		var lookRotationBack = Quaternion.LookRotation (a_direction);

		switch (m_facing) {
			case ActionHit.Facing.Front:
				a_angle = 0f;
				break;
			case ActionHit.Facing.Back:
				a_angle = 180f;
				break;
			case ActionHit.Facing.FrontOrBack: {
					var angleBetweenFront = Mathf.Abs (Quaternion.Angle (targetRotation, lookRotationFront));
					var angleBetweenBack = Mathf.Abs (Quaternion.Angle (targetRotation, lookRotationBack));
					a_angle = angleBetweenFront > angleBetweenBack ? 180f : 0f;
				}
				break;
		}
		
		if (a_angle == 0f) {
			switch (a_hitDirection) {
				case HitDirection.Left:
					a_angle = -90f;
				// Offset move direction towards impact
					m_moveDirection = Quaternion.AngleAxis(-20f, Vector3.up)*m_moveDirection;
					m_moveDirection.Normalize();
					break;
				case HitDirection.Right:
					a_angle = 90f;
				// Offset move direction towards impact
					m_moveDirection = Quaternion.AngleAxis(20f, Vector3.up)*m_moveDirection;
					m_moveDirection.Normalize();
					break;
			}
		}

		return a_angle;
	}

	/// <summary>
	/// Each name is looked up with FindAttachNode and its GameObject deactivated; ShowAttachments
	/// reverses this by the same names.
	/// </summary>
	private void HideAttachments() {
		var model = Controller.Model;
		foreach (string attachment in m_attachmentsToHide) {
			var node = model.FindAttachNode(attachment);
			node.gameObject.SetActive(false);
		}
	}
	
	private void ShowAttachments() {
		var model = Controller.Model;
		foreach (string attachment in m_attachmentsToHide) {
			var node = model.FindAttachNode(attachment);
			node.gameObject.SetActive(true);
		}
	}
}
