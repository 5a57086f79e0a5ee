/*
 * Shield-slot version of the defence stat. It reports its defence type as Shield, which the base
 * class turns into the localized shield name in announcements. Each of its modify, modified and
 * float notifications wraps the modification in an agent and raises a shield-specific player stat
 * event, passing the caller's callback through unchanged.
 */
using System;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Player's shield armor stat.
/// </summary>
public class PlayerDefenceShieldStat : PlayerDefenceStat
{
    // ---------------
    // PROPERTIES
    // ---------------

    protected override DefenceType DefenceType
    {
        get
        {
            return DefenceType.Shield;
        }
    }

    // ---------------
    // METHODS
    // ---------------

    protected override void TriggerModifyEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyDefenceShield>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedDefenceShield>(Agent.Make(a_mod), a_callback);
    }

    /// <summary>
    /// Plain float changes raise the same modify event as ModifiableFloat changes in
    /// TriggerModifyEvent, so listeners of that event receive both kinds.
    /// </summary>
    protected override void TriggerFloatEvent(StatModification<float> a_mod, Action<Agent> a_callback)
    {
        // Trigger default event for added shield.
        EventManager.Trigger<PlayerStatEventOnModifyDefenceShield>(Agent.Make(a_mod), a_callback);
    }
}
