/*
 * Writes the AI class of a spawner card's primary AI into a blackboard variable and ends at once.
 * For other cards, or a spawner with no primary AI, the variable keeps its old value.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutAIClassTypeInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<AIClassType> m_value = new BBParameter<AIClassType>();

    protected override void OnExecute()
    {
        SpawnerCard spawnerCard = Card as SpawnerCard;
        if(spawnerCard != null)
        {
            AIRef ai = spawnerCard.PrimaryAIRef;
            if(ai != null)
            {
                m_value.value = ai.Class;
            }
        }

        EndAction();
    }
}
