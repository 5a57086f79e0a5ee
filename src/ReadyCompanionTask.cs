/*
 * Readies the companion card as a spawner card and keeps the action running until the ready
 * callback fires. With no card, it calls the same callback at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Ready Companion")]
[Category("Companions")]
public class ReadyCompanionTask : ActionTaskCompanionCard
{
    protected override void OnExecute()
    {
        CompanionCard card = Card;

        if (card != null)
        {
            // EndAction is deferred to OnReady, so the task stays running until readying
            // completes.
            SpawnerCard.ReadySpawnerCard(card, OnReady);
        }
        else
        {
            OnReady(null);
        }
    }

    private void OnReady(SpawnerCard a_card)
    {
        EndAction();
    }
}
