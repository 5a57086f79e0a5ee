/*
 * Writes a monster card's creature type mask to the variable and ends at once; for any other card
 * the variable keeps its old value.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutCreatureTypeInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<CreatureType> m_value = new BBParameter<CreatureType>();

    protected override void OnExecute()
    {
        MonsterCard monsterCard = Card as MonsterCard;
        if(monsterCard != null)
        {
            m_value.value = monsterCard.CreatureTypeMask;
        }

        EndAction();
    }
}
