/*
 * Closes a spring trap once on the first qualifying body that enters its trigger. OnTriggerEnter
 * filters the entrant, then Trigger plays the trigger clip and a coroutine waits m_activationTime
 * before Activate runs. Activate plays the close clip, swaps the colliders and asks the
 * CombatApplicantTrigger whether it holds targets. With targets the trap closes and applies combat
 * once. Without targets it misfires and, when a rigidbody is set, is thrown by a random impulse
 * and spin. m_state keeps the sequence to a single run, and m_playableGraph holds whichever clip
 * graph is current so every exit path can stop and destroy it.
 */
namespace Fentera.Traps
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Playables;


    public class BearTrap : MonoBehaviour
    {
        [Header("General Settings")]
        [SerializeField, Range(0, 10)]
        private float m_activationTime = 1; // how long before the trap is active and can hit people

        /// <summary>
        /// Team flags the entrant must share; OnTriggerEnter compares them with a bitwise AND, so
        /// any common flag is enough.
        /// </summary>
        [SerializeField]
        private TeamType m_targetTeam = TeamType.All;

        /// <summary>
        /// Bounds of the upward misfire impulse; with the defaults Miss picks a value between 2 and
        /// 6 and applies it as ForceMode.Impulse.
        /// </summary>
        [SerializeField, Range(0, 100)]
        private float m_misfireForceMin = 2f;

        [SerializeField, Range(0, 100)]
        private float m_misfireForceMax = 6f;

        /// <summary>
        /// Miss draws each torque axis separately from -m_misfireTorqueMax to +m_misfireTorqueMax,
        /// so the default 80 allows spins of up to 80 around x, y and z.
        /// </summary>
        [SerializeField, Range(0, 150)]
        private float m_misfireTorqueMax = 80f;

        [Header("Effects")]
        [SerializeField]
        private string m_onActivateEffect = "activate";


        [SerializeField]
        private string m_onTriggerEffect = "trigger";

        [SerializeField]
        private string m_onHitEffect = "hit";

        [SerializeField]
        private string m_onMissEffect = "miss";

        [SerializeField]
        private string m_onPhysicsImpactHardEffect = "physics_impact_hard";

        [SerializeField]
        private string m_onPhysicsImpactSoftEffect = "physics_impact_soft";


       

        [SerializeField]
        private Rigidbody m_rigidBody;

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private AnimationClip m_closeAnimationClip;

        [SerializeField]
        private AnimationClip m_triggerAnimationClip;

        [SerializeField]
        private Collider m_openCollider;

        /// <summary>
        /// Awake disables this collider and Activate enables it while turning the open collider
        /// off, so only one of the pair is active at a time.
        /// </summary>
        [SerializeField]
        private Collider m_closedCollider;

        /// <summary>
        /// Seconds after activation before the whole GameObject is deactivated; zero or less keeps
        /// the trap visible.
        /// </summary>
        [SerializeField]
        private float m_hideAfterActivate;


        /// <summary>
        /// Goes from loaded to activating, then to closed or misfired; nothing in this class sets
        /// loaded again, so the trap fires once.
        /// </summary>
        private BearTrapState m_state = BearTrapState.loaded;
        /// <summary>
        /// Guards ApplyCombatApplicant so combat is applied at most once, even if Hit runs again.
        /// </summary>
        private bool m_applied = false;
        private UnityEngine.Playables.PlayableGraph m_playableGraph = new UnityEngine.Playables.PlayableGraph();

        /// <summary>
        /// Get the model from the context.
        /// This may be the trap Model, or a nearby component.
        /// </summary>
        private Model Model
        {
            get
            {
                // Resolved on every access rather than cached, so each effect call repeats the
                // lookup.
                return ModelUtils.GetModel<BearTrap>(this);
            }
        }

        /// <summary>
        /// Get the effect set on this trap, or a nearby parent.
        /// </summary>
        private EffectSet EffectSet
        {
            get
            {
                return EffectUtils.GetEffectSet<BearTrap>(this);
            }
        }

        /// <summary>
        /// Gets the CombatApplicantTrigger component
        /// </summary>
        private CombatApplicantTrigger CombatApplicant
        {
            get
            {
                // Prefers a CombatApplicantTrigger on this object and searches from the parent
                // transform only when none is found here.
                return (GetComponent<CombatApplicantTrigger>() ?? ObjectUtils.GetParent<CombatApplicantTrigger>(transform.parent));
            }
        }

        private void Awake()
        {
            // Kept kinematic while loaded so physics leaves the trap in place; Miss is where it is
            // released.
            if (m_rigidBody)
            {
                m_rigidBody.isKinematic = true;
            }

            // A graph exists from the start, so the IsValid checks in the cleanup methods always
            // have something to test.
            m_playableGraph = PlayableGraph.Create();
            m_playableGraph.Stop();

            m_closedCollider.enabled = false;
        }



        private void OnDestroy()
        {
            // IsValid turns false after Destroy, so OnDisable, OnDestroy and OnApplicationQuit can
            // all run, in any order, without destroying the graph twice.
            if (m_playableGraph.IsValid())
            {
                m_playableGraph.Stop();
                m_playableGraph.Destroy();
            }
        }

        private void OnDisable()
        {
            if (m_playableGraph.IsValid())
            {
                m_playableGraph.Stop();
                m_playableGraph.Destroy();
            }
        }

        private void OnApplicationQuit()
        {
            if (m_playableGraph.IsValid())
            {
                m_playableGraph.Stop();
                m_playableGraph.Destroy();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Once Trigger has set activating, any later entrant returns here.
            if (m_state != BearTrapState.loaded)
            {
                return;
            }

            Destroyable destroyable = ObjectUtils.GetParent<Destroyable>(other.transform);

            if (destroyable == null)
            {
                return;
            }

            Targetable targetable = destroyable.GetComponent<Targetable>();

            if (targetable == null)
            {
                return;
            }

            // A zero result means the entrant shares no flag with m_targetTeam, so it cannot set
            // the trap off.
            if ((targetable.Team & m_targetTeam) == 0)
            {
                return;
            }

            Trigger();
        }

        private void Trigger()
        {
            // Set first so that any entry arriving before activation returns early instead of
            // starting a second coroutine.
            m_state = BearTrapState.activating;
            if (!string.IsNullOrEmpty(m_onTriggerEffect) && EffectSet)
            {
                EffectSet.Trigger(m_onTriggerEffect, Model);
            }

            AnimationPlayableUtilities.PlayClip(m_animator, m_triggerAnimationClip, out m_playableGraph);

            StartCoroutine(WaitForactivation());
        }

        IEnumerator WaitForactivation()
        {
            yield return new WaitForSeconds(m_activationTime);
            Activate();
        }

        private void Activate()
        {
            if (!string.IsNullOrEmpty(m_onActivateEffect) && EffectSet)
            {
                EffectSet.Trigger(m_onActivateEffect, Model);
            }

            // The trigger clip's graph is torn down before PlayClip replaces m_playableGraph with
            // the close clip's graph.
            if (m_playableGraph.IsValid())
            {
                m_playableGraph.Stop();
                m_playableGraph.Destroy();
            }

            AnimationPlayableUtilities.PlayClip(m_animator, m_closeAnimationClip, out m_playableGraph);

            // With the open trigger collider off, OnTriggerEnter no longer sees entrants; the
            // closed collider is enabled in its place.
            m_openCollider.enabled = false;
            m_closedCollider.enabled = true;

            // Hit or miss depends only on whether the CombatApplicantTrigger holds any targets at
            // this moment, not on which body set the trap off.
            if (CombatApplicant.Targets.Count > 0)
            {
                Hit();
            }
            else
            {
                Miss();
            }

            if (m_hideAfterActivate > 0)
            {
                // Invoke finds HideTrap by its name string, so renaming the method stops the hide
                // without a compile error; deactivation then runs OnDisable, which destroys the
                // close clip's graph.
                Invoke("HideTrap", m_hideAfterActivate);
            }
        }

        private void HideTrap()
        {
            gameObject.SetActive(false);
        }

        private void Hit()
        {
            m_state = BearTrapState.closed;
            if (!string.IsNullOrEmpty(m_onHitEffect) && EffectSet)
            {
                EffectSet.Trigger(m_onHitEffect, Model);
            }

            ApplyCombatApplicant();
        }

        private void Miss()
        {
            m_state = BearTrapState.misfired;
            if (!string.IsNullOrEmpty(m_onMissEffect) && EffectSet)
            {
                EffectSet.Trigger(m_onMissEffect, Model);
            }

            if (m_rigidBody)
            {
                // Released from kinematic so the impulse and torque below actually move the body.
                m_rigidBody.isKinematic = false;
                m_rigidBody.AddForce(Vector3.up * Random.Range(m_misfireForceMin, m_misfireForceMax), ForceMode.Impulse);
                m_rigidBody.AddTorque(new Vector3(Random.Range(-m_misfireTorqueMax, m_misfireTorqueMax), Random.Range(-m_misfireTorqueMax, m_misfireTorqueMax), Random.Range(-m_misfireTorqueMax, m_misfireTorqueMax)));
            }
        }

        /// <summary>
        /// Applies the CombatApplicant once per trap by toggling it on and off
        /// </summary>
        private void ApplyCombatApplicant()
        {
            if (m_applied)
            {
                return;
            }

            m_applied = true;

            // Switched on and straight back off, leaving the applicant disabled after this single
            // application; CombatApplicantTrigger decides what switching it on does to its
            // targets.
            CombatApplicant.ApplyToTargets = true;
            CombatApplicant.ApplyToTargets = false;
        }

        private void OnCollisionEnter(Collision collision)
        {
            // The relative speed picks the effect: above 3.5, for example 4.0, is hard; above 0.2
            // up to 3.5, for example 2.0, is soft; 0.2 or below, for example 0.1, plays nothing.
            float magitude = collision.relativeVelocity.magnitude;

            // on hard impact
            if (magitude > 3.5f)
            {
                if (!string.IsNullOrEmpty(m_onPhysicsImpactHardEffect) && EffectSet)
                {
                    EffectSet.Trigger(m_onPhysicsImpactHardEffect, Model);
                }
            }

            // on soft impact
            else if (magitude > 0.2f)
            {
                if (!string.IsNullOrEmpty(m_onPhysicsImpactSoftEffect) && EffectSet)
                {
                    EffectSet.Trigger(m_onPhysicsImpactSoftEffect, Model);
                }
            }
        }

        enum BearTrapState
        {
            loaded,
            activating,
            closed,
            misfired
        }
    }
}
