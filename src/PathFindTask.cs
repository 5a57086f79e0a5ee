/*
 * Resolves a target map slot and finds an actionable path to it from the last selected slot. The
 * target comes from the slot parameter or, failing that, the slot whose top card matches the card
 * link. It writes a success flag and the path's slots to the blackboard.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Get Path From Player")]
[Category("Map")]
public class PathFindTask : ActionTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<MapLayoutSlot> m_bbTargetSlot;

    [SerializeField]
    [HideInInspector]
    public BBParameter<CardLink> m_bbTargetCard;

    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_result;

    [SerializeField]
    [HideInInspector]
    public BBParameter<List<MapLayoutSlot>> m_path = new BBParameter<List<MapLayoutSlot>>();

    protected override string info
    {
        get
        {
            // The label shows the card parameter only when the slot parameter is unset or none.
            BBParameter target = m_bbTargetSlot;
            if (target == null || target.isNone)
            {
                target = m_bbTargetCard;
            }

            return "Get Path from Player to " + target;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        MapLayoutSlot targetSlot = null;
        // The slot parameter takes precedence; the card link is only searched when no slot value
        // is set.
        if (m_bbTargetSlot != null && m_bbTargetSlot.value != null)
        {
            targetSlot = m_bbTargetSlot.value;
        }
        else if (m_bbTargetCard != null && m_bbTargetCard.value != null)
        {
            List<MapLayoutSlot> slots = Map.Instance.MapLayout.Slots;
            for (int i = 0; i < slots.Count; i++)
            {
                MapLayoutSlot slot = slots[i];
                if (slot.Cards.Count > 0)
                {
                    Card card = slot.TopCard;
                    // The first slot whose top card matches wins, and empty slots are skipped.
                    if (card == m_bbTargetCard.value.Resolve())
                    {
                        targetSlot = slot;
                        break;
                    }
                }
            }
        }
        
        // With no target found, neither output is written, and both keep their previous blackboard
        // values.
        if (targetSlot != null)
        {
            SimplePath path = Map.Instance.FindActionablePath(Map.Instance.LastSelectedSlot.SimplePathNode, targetSlot.SimplePathNode);
            // The flag is written only when the parameter is bound to a variable.
            if (!m_result.isNone)
            {
                m_result.value = path.Successful;
            }

            if (path.Successful && !m_path.isNone && !m_path.isNull)
            {
                for (int i = 0; i < path.Nodes.Count; i++)
                {
                    MapLayoutSlot layoutSlot = path.Nodes[i].GetComponent<MapLayoutSlot>();
                    // Slots are appended to whatever the list already holds, so callers wanting
                    // only this path must clear it first.
                    m_path.value.Add(layoutSlot);
                }
            }
        }

        // Reports success whether or not a path exists; callers read m_result for that.
        EndAction(true);
    }
}
