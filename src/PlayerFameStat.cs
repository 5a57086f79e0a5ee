/*
 * Integer fame stat, floored at zero. It is active only after the player's profile records at
 * least one completion of a configured challenge. Modify, modified and simple changes each raise a
 * separate fame event, carrying the modification as an agent. The class also supplies the fame
 * name and fortune-card titles, and builds gain or lose announcements from the diff and the
 * localized fame name.
 */
using System;
using System.Linq;
using Fentera;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Player's Fame stat.
/// </summary>
public class PlayerFameStat : IntStat, IFortuneStat, IAnnouncementStat<int>
{
    /// <summary>
    /// The challenge whose completion turns this stat on; Active dereferences it and its prefab, so
    /// both must be assigned.
    /// </summary>
    [SerializeField]
    private ChallengeCard m_requiredChallengeCard;

    public override string IconName
    {
        get
        {
            return "icon_fame";
        }
    }

    public override bool Active
    {
        get
        {
            // Matches the profile's challenge records against the id of this card's challenge
            // prefab; no record leaves the stat inactive.
            ChallengeData cData = ProfileManager.Instance.Profile.ChallengeData.FirstOrDefault(c => { return c.Id == m_requiredChallengeCard.ChallengePrefab.Id; });
            if (cData == null)
            {
                return (false);
            }

            // A record that exists but has zero completions still keeps the stat inactive.
            if (cData.TimesCompleted < 1)
            {
                return (false);
            }

            return (true);
        }
    }

    protected override int GetFinalValue(int a_diff)
    {
        // Fame cannot go negative: 2 with a diff of -5 gives 0, not -3.
        return Mathf.Max(Value + a_diff, 0);
    }
    protected override void TriggerModifyEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyFame>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedFame>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerSimpleEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<SimpleEventOnModifiedFame>(Agent.Make(a_mod), a_callback);
    }

    public IStringLibraryReader GetFortuneTitle(FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib)
    {
        switch (a_type)
        {
            case FortuneCard.FortuneType.Gain:
                return a_fortuneStringLib.FameGain;
            case FortuneCard.FortuneType.Pain:
                return a_fortuneStringLib.FamePain;

            default:
                // Only Gain and Pain have titles; any other fortune type throws.
                throw new ArgumentOutOfRangeException("a_type", a_type, null);
        }
    }

    public IStringLibraryReader GetName()
    {
        return (GlobalStrings.Instance.Fame);
    }

    #region IAnnouncementStat implementation
    public string AnnouncementIcon { get { return "gui_trait_fame_full_icon"; } }

    public Announcement GetAnnouncement(int a_diff)
    {
        return IntStat.GetAnnouncement(this, a_diff);
    }

    public IStringLibraryReader GetAnnouncementReader(int a_diff)
    {
        // A zero diff uses the gain text.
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
                GlobalStrings.Instance.Fame,
                GlobalStringLibrary.Instance
            )
        };
    }
    #endregion
}
