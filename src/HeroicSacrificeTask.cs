/*
 * Picks one random eligible enemy monster card from the encounter's combat spawner cards and runs
 * m_cardTask on it, ending with that task's status. A card is skipped if it is not a MonsterCard,
 * is not on the enemy team, or has Brimstone rarity. It is also skipped if its spawner prefab is
 * an AISpawnerGoal, or if any of that prefab's templates is elite or a boss. When no card is
 * eligible, the action ends at once without running the nested task.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Heroic Sacrifice")]
[Category("Bespoke")]
public class HeroicSacrificeTask : ActionTask, ITaskHolder
{
    [SerializeField, HideInInspector]
    public ActionTaskCard m_cardTask;

    public IEnumerable<Task> Tasks
    {
        get
        {
            UnityEngine.Assertions.Assert.IsNotNull(m_cardTask, "CardTask");
            yield return m_cardTask;
        }
    }

    protected override void OnExecute()
    {
        var cards = new List<Card>();

        foreach (var card in Encounter.CombatSpawnerCards)
        {
            var monsterCard = card as MonsterCard;

            if (monsterCard == null)
            {
                continue;
            }

            if (monsterCard.Team != TeamType.Enemy)
            {
                continue;
            }

            if (monsterCard.Rarity == CardRarity.Brimstone)
            {
                continue;
            }

            if (monsterCard.AISpawnerPrefab is AISpawnerGoal)
            {
                continue;
            }

            if (monsterCard.AISpawnerPrefab.Templates.Any(t => t.Ref.Class == AIClassType.Elite || t.Ref.Boss))
            {
                continue;
            }

            cards.Add(monsterCard);
        }

        if (cards.Count == 0)
        {
            this.EndAction();
            return;
        }

        // The integer overload of Random.Range excludes its maximum, so the index runs from 0 to
        // Count - 1; with 3 cards it is 0, 1 or 2.
        int index = UnityEngine.Random.Range(0, cards.Count);

        m_cardTask.ExecuteAction(Agent.Make(cards[index]), blackboard, nestedBlackboards, (s) =>
        {
            this.EndAction(s);
        });
    }
}
