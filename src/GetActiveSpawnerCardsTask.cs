/*
 * Appends to a blackboard list a link to each combat spawner card whose team lies within the
 * chosen team mask. The list is never cleared, and nothing happens when it has no value.
 */
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Name("Get Active Spawner Cards")]
[Category("Card")]
public class GetActiveSpawnerCardsTask : ActionTask
{
    [SerializeField, HideInInspector] public BBParameter<List<CardLink>> m_bbCards = new BBParameter<List<CardLink>>();
    [SerializeField, HideInInspector] public BBParameter<TeamType> m_team = new BBParameter<TeamType>();

    protected override void OnExecute()
    {
        if (m_bbCards != null && m_bbCards.value != null)
        {
            foreach (SpawnerCard spawnerCard in Encounter.CombatSpawnerCards)
            {
                // This is a subset test. With mask A|B, a card of team A passes and a card of A|C
                // fails.
                if ((spawnerCard.Team & m_team.value) == spawnerCard.Team)
                {
                    m_bbCards.value.Add(new CardLink(spawnerCard));
                }
            }
        }

        EndAction();
    }

    protected override string info
    {
        get
        {
            string value = "Get Active Spawner Cards";
            value += "\non team " + m_team;
            // The storage line is shown only when the list is bound.
            if (m_bbCards != null && m_bbCards.value != null && !m_bbCards.isNone)
                value += "\nstored into " + m_bbCards.ToString();
            return value;
        }
    }
}
