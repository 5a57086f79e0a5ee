using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Player's maximum health stat. Its value is a base with an offset and a multiplier.
/// </summary>
public class PlayerMaxHealthStat : ModifiableFloatStat, IFortuneStat, IAnnouncementStat<float>, IAnnouncementStat<int>
{
    protected override ModifiableFloat GetFinalValue(ModifiableFloat a_diff)
    {
        // Maximum health never drops below 1. For example, 4 with a diff of -6 gives 1.
        return Mathf.Max(Value + a_diff, 1.0f);
    }

    protected override void OnDecrease(StatModification a_mod, ModifiableFloat a_diff)
    {
        // The voice line is skipped while progress is loading, so restoring a save stays silent.
        // The base handling still runs either way.
        if (Voice.Instance != null && !ProfileManager.Instance.IsLoadingProgress)
        {
            Voice.Instance.PostTrigger(Voice.Trigger.MaxHealthReduced);
        }

        base.OnDecrease(a_mod, a_diff);
    }

    protected override void TriggerModifyEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyMaxHealth>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedMaxHealth>(Agent.Make(a_mod), a_callback);
    }

    /// <summary>
    /// There is no simple event for maximum health: the callback is called directly, so no
    /// subscribed listener sees this step.
    /// </summary>
    protected override void TriggerSimpleEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        a_callback(Agent.Make(a_mod));
    }

    /// <summary>
    /// Offset and multiplier changes raise the same on-modify event as changes of the base.
    /// </summary>
    protected override void TriggerFloatEvent(StatModification<float> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyMaxHealth>(Agent.Make(a_mod), a_callback);
    }

    public IStringLibraryReader GetName()
    {
        return GlobalStrings.Instance.MaxLife;
    }

    public IStringLibraryReader GetFortuneTitle(FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib)
    {
        switch (a_type)
        {
            case FortuneCard.FortuneType.Gain:
                return a_fortuneStringLib.MaxHealthGain;
            case FortuneCard.FortuneType.Pain:
                return a_fortuneStringLib.MaxHealthPain;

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
        return GetAnnouncementReader((float)a_diff);
    }

    public object[] GetAnnouncementParams(float a_diff)
    {
        return new object[]
        {
            a_diff,
            new StringReaderParam(
                GlobalStrings.Instance.MaxLife,
                GlobalStringLibrary.Instance
            )
        };
    }

    public object[] GetAnnouncementParams(int a_diff)
    {
        return GetAnnouncementParams((float)a_diff);
    }
    #endregion
}
