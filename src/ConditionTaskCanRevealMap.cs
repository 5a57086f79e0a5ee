/*
 * Condition that scans every slot of the map layout for a slot, other than the last selected one,
 * whose top card is an unrevealed encounter. It succeeds on the first such slot that passes two
 * optional filters: an actionable path from the selected slot, and a nested condition run with the
 * slot as its agent. The nested condition is exposed through ITaskAssignable so the editor can
 * assign and list it. Its map-slot sub-conditions also feed the info summary and the keyword list.
 */
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Determines if map can still be revealed
/// </summary>
[Name("Can Reveal Map")]
public class ConditionTaskCanRevealMap : ConditionTask, IKeywordOwner, ITaskAssignable<ConditionTask>
{
    ///----------------------------------------------------------------------------------------------

    #region Parameters

    [SerializeField, HideInInspector]
    public BBParameter<bool> m_checkPath;
    /// <summary>
    /// Optional nested filter, run once per candidate with the slot as its agent; when null,
    /// candidates pass this step.
    /// </summary>
    [SerializeField, HideInInspector]
    public ConditionTask m_condition;

    #endregion

    protected override bool OnCheck()
    {
        Map map = Map.Instance;
        // The selected slot is both excluded from the candidates and used as the origin of path
        // checks.
        MapLayoutSlot selectedSlot = map.LastSelectedSlot;

        foreach (MapLayoutSlot slot in map.MapLayout.Slots)
        {
            // Slots without cards are skipped before their top card is inspected.
            if (slot.Cards.Count > 0)
            {
                var encounter = slot.TopCard as EncounterCard;
                // Only the top card counts, so an unrevealed encounter lying under another card
                // does not make the map revealable.
                if (encounter != null && !encounter.Revealed && slot != map.LastSelectedSlot)
                {
                    // With path checking on, a slot with no actionable path from the selected slot
                    // is passed over rather than failing the whole check.
                    if (m_checkPath.value && !map.FindActionablePath(selectedSlot.SimplePathNode, slot.SimplePathNode).Successful)
                    {
                        continue;
                    }

                    // Additional check
                    if (m_condition != null && !m_condition.CheckCondition(Agent.Make(slot), blackboard, nestedBlackboards))
                    {
                        continue;
                    }

                    // The first slot passing every filter ends the scan; the order of Slots
                    // decides only which slot ends it, not the result.
                    return true;
                }
            }
        }

        // No candidate slot was found, which includes a layout with no slots.
        return false;
    }

    #region NodeCanvas.Task Implementation

    /// <summary>
    /// Description for the nodecanvas display
    /// </summary>
    protected override string info
    {
        get
        {
            string text = "Can Reveal Map";
            if(m_condition != null)
            {
                text += "\n<i>" + GetConditionInfo(m_condition) + "</i>";
            }

            return text;
        }
    }

    /// <summary>
    /// Builds a newline-joined summary: a ConditionList adds each child's summary recursively, and
    /// a ConditionTaskMapLayoutSlot adds its own summaryInfo; any other condition type gives an
    /// empty string.
    /// </summary>
    private string GetConditionInfo(ConditionTask a_condition)
    {
        string text = string.Empty;
        if (a_condition != null)
        {
            var conditionList = a_condition as ConditionList;
            if (conditionList != null)
            {
                foreach (var condition in conditionList.conditions)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        text = GetConditionInfo(condition);
                    }
                    else
                    {
                        text += "\n" + GetConditionInfo(condition);
                    }
                }
            }

            {
                var slotCondition = a_condition as ConditionTaskMapLayoutSlot;
                if (slotCondition != null)
                {
                    string summaryInfo = slotCondition.summaryInfo;
                    // Empty summaries are skipped so they add no blank lines.
                    if (!string.IsNullOrEmpty(summaryInfo))
                    {
                        if (string.IsNullOrEmpty(text))
                        {
                            text = summaryInfo;
                        }
                        else
                        {
                            text += "\n" + summaryInfo;
                        }
                    }
                }
            }
        }

        // Collapses doubled newlines left by empty child summaries, e.g. "A\n\nB" becomes "A\nB";
        // a run of three newlines still leaves two.
        return text.Replace("\n\n", "\n");
    }
    #endregion

    #region NodeCanvas.Task IKeywordOwner Implementation

    /// <summary>
    /// Yields the position, card-count and selectable keywords of each map-slot condition sitting
    /// directly inside a ConditionList; a slot condition that is not in a list, or is nested
    /// deeper, contributes nothing.
    /// </summary>
    public IEnumerable<Keyword> Keywords
    {
        get
        {
            {
                var conditionList = m_condition as ConditionList;
                if (conditionList != null)
                {
                    foreach (var condition in conditionList.conditions)
                    {
                        var mapLayoutCondition = condition as ConditionTaskMapLayoutSlot;
                        if (mapLayoutCondition != null)
                        {
                            yield return mapLayoutCondition.m_position;
                            yield return mapLayoutCondition.m_numCards;
                            yield return mapLayoutCondition.m_selectable;
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region NodeCanvas.Task ITaskAssignable Implementation
    
    public Task task
    {
        get { return m_condition; }
        // The cast throws if the assigned task is not a ConditionTask.
        set { m_condition = (ConditionTask)value; }
    }

    /// <summary>
    /// Always yields exactly one entry, which is null when no nested condition is set.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            yield return m_condition;
        }
    }
    #endregion
}
