using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Player's poison stat: the number of poison stacks the player carries. The player is poisoned
/// while it is above 0.
/// </summary>
public class PlayerPoisonStat : IntStat, IAnnouncementStat<int>
{
    protected override int GetFinalValue(int a_diff)
    {
        // Poison never drops below 0. For example, 2 with a diff of -3 gives 0.
        return Mathf.Max(Value + a_diff, 0);
    }

    protected override void TriggerModifyEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyPoison>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedPoison>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerSimpleEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<SimpleEventOnModifiedPoison>(Agent.Make(a_mod), a_callback);
    }

    #region IAnnouncementStat implementation
    public string AnnouncementIcon { get { return Announcement.IconData.defaultIcon; } }

    public Announcement GetAnnouncement(int a_diff)
    {
        return IntStat.GetAnnouncement(this, a_diff);
    }

    public IStringLibraryReader GetAnnouncementReader(int a_diff)
    {
        // A zero change counts as a gain.
        if (a_diff >= 0)
        {
            return UIStrings.Instance.StatGain;
        }
        else
        {
            return UIStrings.Instance.StatLose;
        }
    }

    public object[] GetAnnouncementParams(int a_diff)
    {
        return new object[]
        {
            a_diff,
            new StringReaderParam(
                GlobalStrings.Instance.PoisonStack,
                GlobalStringLibrary.Instance
            )
        };
    }
    #endregion
}
