using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// The points the player has scored this run. Each change is put down to a Player.ScoreSource.
/// </summary>
public class PlayerPointsStat : IntStat
{
    protected override int GetFinalValue(int a_diff)
    {
        // Points never drop below 0.
        return Mathf.Max(Value + a_diff, 0);
    }

    protected override void TriggerModifyEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyPoints>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedPoints>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerSimpleEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<SimpleEventOnModifiedPoints>(Agent.Make(a_mod), a_callback);
    }
}
