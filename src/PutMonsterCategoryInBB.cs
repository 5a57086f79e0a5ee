/*
 * Writes the MonsterCategory of the action's card into an int blackboard parameter when that card
 * is a MonsterCard; for any other card the parameter keeps its value.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard/Card")]
public class PutMonsterCategoryInBB : ActionTaskCard
{
    [RequiredField]
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();

    protected override void OnExecute()
    {
        MonsterCard monster = Card as MonsterCard;
        if (monster != null)
        {
            m_value.value = monster.MonsterCategory;
        }

        EndAction();
    }
}
