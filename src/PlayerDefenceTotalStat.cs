/*
 * Total-defence version of the defence stat. It reports its defence type as Total, so
 * announcements name the total, and it raises the total-defence player stat events for modify and
 * modified changes. Each event wraps the modification in an agent and passes the caller's callback
 * through.
 */
using System;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Player's total defence stat.
/// </summary>
public class PlayerDefenceTotalStat : PlayerDefenceStat
{
    // ---------------
    // PROPERTIES
    // ---------------

    protected override DefenceType DefenceType
    {
        get
        {
            return DefenceType.Total;
        }
    }

    // ---------------
    // METHODS
    // ---------------

    protected override void TriggerModifyEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyDefenceTotal>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedDefenceTotal>(Agent.Make(a_mod), a_callback);
    }

    /// <summary>
    /// Float changes go out on the same modify event as ModifiableFloat changes, so one listener
    /// covers both kinds.
    /// </summary>
    protected override void TriggerFloatEvent(StatModification<float> a_mod, Action<Agent> a_callback)
    {
        // Trigger default event for added total defence.
        EventManager.Trigger<PlayerStatEventOnModifyDefenceTotal>(Agent.Make(a_mod), a_callback);
    }
}
