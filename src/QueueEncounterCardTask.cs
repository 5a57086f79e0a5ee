/*
 * Queues the agent card as an encounter card for later handling when it is an EncounterCard,
 * otherwise does nothing, and finishes immediately in either case.
 */
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card")]
[Name("Queue Encounter Card")]
public class QueueEncounterCardTask : ActionTaskCard
{
    protected override string info
    {
        get { return "Queue Encounter Card " + agentInfo; }
    }

    protected override void OnExecute()
    {
        EncounterCard encounterCard = Card as EncounterCard;
        if (encounterCard != null)
        {
            Encounter.QueuedEncounterCards.Enqueue(encounterCard);
        }

        EndAction();
    }
}
