/*
 * Base for actions that release the agent card from the player toward a target container.
 * Subclasses supply the container and a SendCard callback that ends the action.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

[Task.AllowNullAgent]
public abstract class SendCardTask : ActionTaskCard
{
    protected abstract CardContainer TargetContainer { get; }

    protected abstract void SendCard( Card a_card );
  
    protected sealed override void OnExecute()
    {
        Card sentCard = this.Card;
        // AllowNullAgent lets the task run without a card, and then it simply ends.
        if (sentCard == null)
        {
            EndAction();
            return;
        }

        // SendCard is the completion callback, so the action runs until the release calls it.
        sentCard.ReleaseFromPlayer( TargetContainer, SendCard );
    }
}
