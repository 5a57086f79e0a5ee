using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Player's gold stat.
/// </summary>
public class PlayerGoldStat : IntStat, IFortuneStat, IAnnouncementStat<int>
{
    protected override int GetFinalValue(int a_diff)
    {
        // Gold never drops below 0. For example, 3 with a diff of -5 gives 0.
        return Mathf.Max(Value + a_diff, 0);
    }

    protected override void TriggerModifyEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyGold>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedGold>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerSimpleEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<SimpleEventOnModifiedGold>(Agent.Make(a_mod), a_callback);
    }

    public IStringLibraryReader GetName()
    {
        // The same Gold link names the stat here and in the announcement parameters.
        return GlobalStrings.Instance.Gold;
    }

    public IStringLibraryReader GetFortuneTitle(FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib)
    {
        switch (a_type)
        {
            case FortuneCard.FortuneType.Gain:
                return a_fortuneStringLib.GoldGain;
            case FortuneCard.FortuneType.Pain:
                return a_fortuneStringLib.GoldPain;

            default:
                // Only Gain and Pain have titles; any other fortune type throws.
                throw new ArgumentOutOfRangeException("a_type", a_type, null);
        }
    }

    #region IAnnouncementStat implementation
    public string AnnouncementIcon { get { return Announcement.IconData.defaultIcon; } }

    public Announcement GetAnnouncement(int a_diff)
    {
        // This goes through the shared IntStat helper, with this stat as the source.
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

    /// <summary>
    /// The change is passed signed, so a loss comes through as a negative number; the second
    /// parameter names the stat.
    /// </summary>
    public object[] GetAnnouncementParams(int a_diff)
    {
        return new object[]
        {
            a_diff,
            new StringReaderParam(
                GlobalStrings.Instance.Gold,
                GlobalStringLibrary.Instance
            )
        };
    }
    #endregion
}
