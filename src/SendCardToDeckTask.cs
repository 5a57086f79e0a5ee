/*
 * Sends the agent card to the default deck container for its card type once the player has
 * released it.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Send Card To Deck")]
[Category("Card")]
public class SendCardToDeckTask : SendCardTask 
{
    protected override CardContainer TargetContainer 
    { 
        get 
        {
            // Evaluated on each access, so the container follows the current card's type.
            return DeckManager.Instance.GetDefaultContainer( this.Card.CardType );
        } 
    }

    protected override string info
    {
        get { return string.Format( "Send {0} to Deck", agentInfo ); }
    }

    protected override void SendCard(Card a_card)
    {
        // Deals the task's own card into that container and ends the action as soon as the deal
        // has been started.
        Card.Deal( new Card.DealData() 
            {
                Card = this.Card,
                ToContainer = TargetContainer,
            } 
        );

        EndAction();
    }
}
