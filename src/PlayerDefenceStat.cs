/*
 * Base for player defence stats built on a modifiable float. It floors results at 1 and hands
 * simple changes straight to the callback. It also builds gain or lose announcements for both
 * float and int diffs. Subclasses supply only their defence type and their modify events. The type
 * selects the localized name placed into the announcement text, and each int overload converts the
 * diff to float and reuses the float path.
 */
using System;
using UnityEngine;
using Fentera;
using NodeCanvas.Framework;

/// <summary>
/// Abstract Player's defence stat
/// </summary>
public abstract class PlayerDefenceStat : ModifiableFloatStat, IAnnouncementStat<float>, IAnnouncementStat<int>
{
    // ---------------
    // PROPERTIES
    // ---------------

    protected abstract DefenceType DefenceType { get; }

    // ---------------
    // METHODS
    // ---------------

    protected override ModifiableFloat GetFinalValue(ModifiableFloat a_diff)
    {
        // The sum is floored at 1.0, so defence never reaches zero: a value of 3 with a diff of -5
        // gives max(-2, 1) = 1.
        return Mathf.Max(Value + a_diff, 1.0f);
    }

    protected override void TriggerSimpleEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
    {
        // No event is raised for simple changes here; the callback runs at once with the
        // modification wrapped as an agent.
        a_callback(Agent.Make(a_mod));
    }

    public static IStringLibraryReader GetDefenceTypeName(DefenceType a_defenceType)
    {
        switch (a_defenceType)
        {
            case DefenceType.Armour:
                return GlobalStrings.Instance.Armour;
            case DefenceType.Helm:
                return GlobalStrings.Instance.Helm;
            case DefenceType.Shield:
                return GlobalStrings.Instance.Shield;
            case DefenceType.Rings:
                return GlobalStrings.Instance.Ring;
            case DefenceType.Total:
                return GlobalStrings.Instance.Total;

            default:
                // Any enum value without a mapped name throws rather than returning null.
                throw new ArgumentOutOfRangeException("a_defenceType", a_defenceType, null);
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
        // A zero diff counts as a gain and uses the gain text.
        if (a_diff >= 0.0f)
        {
            return UIStrings.Instance.DefenceGain;
        }
        else
        {
            return UIStrings.Instance.DefenceLose;
        }
    }

    public IStringLibraryReader GetAnnouncementReader(int a_diff)
    {
        return GetAnnouncementReader((float)a_diff);
    }

    public object[] GetAnnouncementParams(float a_diff)
    {
        // The first parameter is the raw diff and the second is the defence-type name, resolved
        // through the global string library.
        return new object[]
        {
            a_diff,
            new StringReaderParam(
                GetDefenceTypeName(DefenceType),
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
