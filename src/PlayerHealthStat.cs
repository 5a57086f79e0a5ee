using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Player's health stat.
/// </summary>
public class PlayerHealthStat : FloatStat, IFortuneStat, IAnnouncementStat<float>, IAnnouncementStat<int>
{
    /// <summary>
    /// A health above a lowered maximum is not cut back here; it is only clamped at the next
    /// modification.
    /// </summary>
    protected override float GetFinalValue(float a_diff)
    {
        // Health stays between 0 and the player's current maximum health. For example, 8 of 10
        // with a diff of 5 gives 10, and with a diff of -12 gives 0.
        return Mathf.Clamp(Value + a_diff, 0f, (float)Player.Instance.MaxHealth.Get());
    }

    protected override void TriggerModifyEvent(StatModification<float> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyHealth>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<float> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedHealth>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerSimpleEvent(StatModification<float> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<SimpleEventOnModifiedHealth>(Agent.Make(a_mod), a_callback);
    }

    public IStringLibraryReader GetName()
    {
        // The same Life link names the stat here and in the announcement parameters.
        return GlobalStrings.Instance.Life;
    }

    public IStringLibraryReader GetFortuneTitle(FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib)
    {
        switch (a_type)
        {
            case FortuneCard.FortuneType.Gain:
                return a_fortuneStringLib.HealthGain;
            case FortuneCard.FortuneType.Pain:
                return a_fortuneStringLib.HealthPain;

            default:
                // Only Gain and Pain have titles; any other fortune type throws.
                throw new ArgumentOutOfRangeException("a_type", a_type, null);
        }
    }

    #region IAnnouncementStat implementation
    public string AnnouncementIcon { get { return Announcement.IconData.defaultIcon; } }

    public Announcement GetAnnouncement(float a_diff)
    {
        return FloatStat.GetAnnouncement(this, a_diff);
    }

    /// <summary>
    /// The int announcement goes through the IntStat helper, not the float one.
    /// </summary>
    public Announcement GetAnnouncement(int a_diff)
    {
        return IntStat.GetAnnouncement(this, a_diff);
    }

    public IStringLibraryReader GetAnnouncementReader(float a_diff)
    {
        // A zero change counts as a gain.
        if (a_diff >= 0.0f)
        {
            return UIStrings.Instance.StatGain;
        }
        else
        {
            return UIStrings.Instance.StatLose;
        }
    }

    public IStringLibraryReader GetAnnouncementReader(int a_diff)
    {
        // The int is converted to float, so 0 still counts as a gain.
        return GetAnnouncementReader((float)a_diff);
    }

    public object[] GetAnnouncementParams(float a_diff)
    {
        return new object[]
        {
            a_diff,
            new StringReaderParam(
                GlobalStrings.Instance.Life,
                GlobalStringLibrary.Instance
            )
        };
    }

    public object[] GetAnnouncementParams(int a_diff)
    {
        // An int change is passed on as a float, so the first parameter is a boxed float for both
        // overloads.
        return GetAnnouncementParams((float)a_diff);
    }
    #endregion
}
