/*
 * Writes an encounter card's Complete flag to the bool variable and ends at once; other cards
 * leave it unchanged.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutIsCompleteInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<bool> m_value = new BBParameter<bool>();

    protected override void OnExecute()
    {
        EncounterCard encounterCard = Card as EncounterCard;
        if (encounterCard != null)
        {
            m_value.value = encounterCard.Complete;
        }

        EndAction();
    }
}
