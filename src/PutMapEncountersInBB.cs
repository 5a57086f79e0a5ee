/*
 * Collects the encounter cards lying on the map into a blackboard list when the action runs.
 * OnExecute walks the map layout's slots and skips empty slots, the last selected slot (unless
 * m_includeCurrentSlot is set) and slots that fail the optional condition. It then appends a
 * CardLink for each remaining slot whose top card is an EncounterCard. The editor info text and
 * the Keywords property both look inside a ConditionList to reach its child conditions. The task
 * and Tasks properties expose the single condition so it can be assigned and listed.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Put Encounters In BB")]
[Category("✫ Blackboard/Map")]
public class PutMapEncountersInBB : ActionTask, IKeywordOwner, ITaskAssignable<ConditionTask>
{
    /// <summary>
    /// Optional per-slot filter; when null, every non-empty slot that passes the current-slot check
    /// qualifies.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public ConditionTask m_condition;

    [SerializeField]
    [HideInInspector]
    public bool m_includeCurrentSlot;

    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_bbEncounterCards = new BBParameter<List<CardLink>>();

    protected override string info
    {
        get
        {
            string info = "Put Map Encounters into the BB";
            if (m_condition != null)
            {
                // The condition summary is wrapped in italic tags on a line below the heading.
                info += "\n<i>" + GetConditionInfo(m_condition) + "</i>";
            }
            return info;
        }
    }

    protected override void OnExecute()
    {
        Map map = Map.Instance;
        // Without a map instance the loop is skipped, but the action still ends.
        if (map != null)
        {
            var slots = map.MapLayout.Slots;
            for (int i = 0; i < slots.Count; ++i)
            {
                var slot = slots[i];
                if (slot.Cards.Count == 0) { continue; }
                if (slot == map.LastSelectedSlot && !m_includeCurrentSlot) { continue; }
                // Agent.Make(slot) passes the slot itself as the agent, so the condition tests
                // that slot against this task's blackboards.
                if (m_condition != null && !m_condition.CheckCondition(Agent.Make(slot), blackboard, nestedBlackboards))
                {
                    continue;
                }
                // Only the top card is examined; a slot whose top card is not an EncounterCard
                // adds nothing, even if encounter cards lie beneath it.
                EncounterCard encounter = slot.TopCard as EncounterCard;
                if (encounter != null && 
                    m_bbEncounterCards != null && m_bbEncounterCards.value != null)
                {
                    m_bbEncounterCards.value.Add(new CardLink(encounter));
                }
            }
        }
        EndAction();
    }

    /// <summary>
    /// Builds a newline-joined summary by recursing into a ConditionList's children and taking
    /// summaryInfo from a ConditionTaskMapLayoutSlot; other condition types contribute empty text.
    /// For children summarised as A, empty and B, the loop builds A, then A plus a newline, then A
    /// followed by two newlines and B. The final Replace turns that into A and B on consecutive
    /// lines.
    /// </summary>
    private string GetConditionInfo(ConditionTask a_condition)
    {
        string result = string.Empty;
        if (a_condition != null)
        {
            ConditionList list = a_condition as ConditionList;
            if (list != null)
            {
                foreach (var condition in list.conditions)
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        result = GetConditionInfo(condition);
                    }
                    else
                    {
                        result += "\n" + GetConditionInfo(condition);
                    }
                }
            }
            ConditionTaskMapLayoutSlot cardOnMapCond = a_condition as ConditionTaskMapLayoutSlot;
            if (cardOnMapCond != null)
            {
                string info = cardOnMapCond.summaryInfo;
                if (!string.IsNullOrEmpty(info))
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        result = info;
                    }
                    else
                    {
                        result += "\n" + info;
                    }
                }
            }
        }
        return result.Replace("\n\n", "\n");
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            // Child keywords come first; a condition that is both a ConditionList and a keyword
            // owner yields its children's keywords and then its own.
            ConditionList list = m_condition as ConditionList;
            if (list != null)
            {
                foreach (var condition in list.conditions)
                {
                    IKeywordOwner keywordOwner = condition as IKeywordOwner;
                    if (keywordOwner != null)
                    {
                        foreach (var keyword in keywordOwner.Keywords)
                        {
                            yield return keyword;
                        }
                    }
                }
            }

            IKeywordOwner singleConditionOwner = m_condition as IKeywordOwner;
            if (singleConditionOwner != null)
            {
                foreach (var keyword in singleConditionOwner.Keywords)
                {
                    yield return keyword;
                }
            }
        }
    }

    public Task task
    {
        get { return m_condition; }
        // The cast throws if a task that is not a ConditionTask is assigned.
        set { m_condition = (ConditionTask) value; }
    }

    public IEnumerable<Task> Tasks
    {
        get
        {
            // Yields at most one task, and none when no condition is set.
            if (m_condition != null)
            {
                Task task = m_condition as Task;
                if (task != null)
                {
                    yield return task;
                }
            }
        }
    }
}
