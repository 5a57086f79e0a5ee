/*
 * Keeps the trigger combat applicant's ApplyToTargets on from the trap's OnTrigger until
 * OnCycleComplete switches it off.
 */
using UnityEngine;

namespace Fentera.Traps
{
    public class TrapCombatApplicantTriggerComponent : TrapComponentBase
    {
        private CombatApplicantTrigger CombatApplicant
        {
            get
            {
                return (GetComponent<CombatApplicantTrigger>() ?? ObjectUtils.GetParent<CombatApplicantTrigger>(transform.parent));
            }
        }

        public override void OnTrigger()
        {
            var applicant = CombatApplicant;

            // Passing the applicant as context lets the log entry point at that object.
            Debug.Log("OnTrigger " + applicant, applicant);

            applicant.ApplyToTargets = true;
        }

        public override void OnCycleComplete()
        {
            var applicant = CombatApplicant;

            Debug.Log("OnCycleComplete " + applicant, applicant);

            applicant.ApplyToTargets = false;
        }
    }
}
