/*
 * Integer food stat, floored at zero, that raises separate modify, modified and simple food
 * events. It supplies its name and fortune titles and builds gain or lose announcements. Each
 * decrease also posts a voice trigger unless saved progress is loading, then continues with the
 * base decrease handling.
 */
using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Player's food stat
/// </summary>
public class PlayerFoodStat : IntStat, IFortuneStat, IAnnouncementStat<int>
{
    protected override int GetFinalValue(int a_diff)
    {
        // Food cannot go negative: 1 with a diff of -3 gives 0.
        return Mathf.Max(Value + a_diff, 0);
    }

    protected override void OnDecrease(StatModification a_mod, int a_diff)
    {
        // Skipped while a profile's progress is loading, so restoring a save plays no line, and
        // skipped when no voice instance exists.
        if (Voice.Instance != null && !ProfileManager.Instance.IsLoadingProgress)
        {
            Voice.Instance.PostTrigger(Voice.Trigger.FoodReduced);
        }

        // The base handling runs whether or not the voice trigger fired.
        base.OnDecrease(a_mod, a_diff);
    }

    protected override void TriggerModifyEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifyFood>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerModifiedEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<PlayerStatEventOnModifiedFood>(Agent.Make(a_mod), a_callback);
    }

    protected override void TriggerSimpleEvent(StatModification<int> a_mod, Action<Agent> a_callback)
    {
        EventManager.Trigger<SimpleEventOnModifiedFood>(Agent.Make(a_mod), a_callback);
    }

    public IStringLibraryReader GetName()
    {
        return GlobalStrings.Instance.Food;
    }

    public IStringLibraryReader GetFortuneTitle(FortuneCard.FortuneType a_type, FortuneStringLibrary a_fortuneStringLib)
    {
        switch (a_type)
        {
            case FortuneCard.FortuneType.Gain:
                return a_fortuneStringLib.FoodGain;
            case FortuneCard.FortuneType.Pain:
                return a_fortuneStringLib.FoodPain;

            default:
                // Only Gain and Pain have titles; other fortune types throw.
                throw new ArgumentOutOfRangeException("a_type", a_type, null);
        }
    }

    #region IAnnouncementStat implementation
    public string AnnouncementIcon { get { return "gui_trait_food_icon"; } }

    public Announcement GetAnnouncement(int a_diff)
    {
        return IntStat.GetAnnouncement(this, a_diff);
    }

    public IStringLibraryReader GetAnnouncementReader(int a_diff)
    {
        // A zero diff counts as a gain.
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
        // The parameters are the diff, then the localized food name resolved through the global
        // string library.
        return new object[]
        {
            a_diff,
            new StringReaderParam(
                GlobalStrings.Instance.Food,
                GlobalStringLibrary.Instance
            )
        };
    }
    #endregion
}
