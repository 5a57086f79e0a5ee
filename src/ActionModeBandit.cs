/*
 * Each update, chooses between melee and another AI mode for a bandit and mirrors the choice into
 * the animator's Mode float.
 */
using UnityEngine;

public class ActionModeBandit : Fentera.Action
{
    private AIController Controller { get { return Actor.GetComponent<AIController>(); } }
    private AnimatorProxy Animator { get { return Controller.Animator; } }

    public override bool Process()
    {
        if(!base.Process())
        {
            return false;
        }

        AIController controller = Controller;

        AIMode mode = controller.Mode;

        Targetable target = controller.Target;
        // The mode changes only when a target exists that the AI manager reports is not looking to
        // attack this controller; polite combat asks the manager for the ideal mode, otherwise
        // melee is forced.
        if(target != null && !AIManager.Instance.IsCombatantLookingToAttack(target, controller))
        {
            if(controller.PoliteCombat)
            {
                mode = AIManager.Instance.GetIdealBanditMode(target, controller);
            }
            else
            {
                mode = AIMode.Melee;
            }
        }

        if(mode != controller.Mode)
        {
            controller.Mode = mode;
            // 0 for melee, 1 for any other mode; written only when the mode changes.
            float animatorMode = mode == AIMode.Melee ? 0.0f : 1.0f;
            Animator.SetFloat(UnityEngine.Animator.StringToHash("Mode"), animatorMode);
        }
        
        return true;
    }
}
