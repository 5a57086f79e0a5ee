using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Records how the game is played: each event is one line of the analytics log in the persistent
/// data folder (time, event, the challenge played, and the event's values). Encounters met, the
/// reward deck and the trials taken are gathered through the run and go out with the challenge's
/// result.
/// </summary>
public static class Analytics
{
    private const string k_fileName = "analytics.log";

    private static readonly List<string> s_encounters = new List<string>();
    private static readonly List<string> s_rewardDeck = new List<string>();
    private static readonly List<string> s_trials = new List<string>();

    #region Caches
    public static void CacheEncounter(Encounter a_encounter)
    {
        s_encounters.Add(a_encounter.name);
    }

    public static void CacheRewardDeck()
    {
        s_rewardDeck.Clear();
        foreach (Card card in DeckManager.Instance.RewardDeck.Cards)
        {
            s_rewardDeck.Add(card.CardData.Id);
        }
    }

    public static void CacheTrialOutcomes(TrialCard a_card)
    {
        s_trials.Add(a_card.CardData.Id);
    }

    /// <summary>
    /// Forgets what was gathered for the run.
    /// </summary>
    public static void Reset()
    {
        s_encounters.Clear();
        s_rewardDeck.Clear();
        s_trials.Clear();
    }

    /// <summary>
    /// As Reset, when the whole game starts again.
    /// </summary>
    public static void StaticReset()
    {
        Reset();
    }
    #endregion

    #region Challenge
    public static void PostChallengeStart()
    {
        Post("ChallengeStart");
    }

    public static void PostChallengeContinue()
    {
        Post("ChallengeContinue");
    }

    public static void PostChallengeResult(Challenge.StatusType a_status)
    {
        Post("ChallengeResult",
            "status", a_status,
            "encounters", string.Join("|", s_encounters.ToArray()),
            "rewardDeck", string.Join("|", s_rewardDeck.ToArray()),
            "trials", string.Join("|", s_trials.ToArray()));
    }

    public static void PostBestAdventureProgress(int a_adventures)
    {
        Post("BestAdventureProgress", "adventures", a_adventures);
    }

    public static void PostTrialComplete(TrialCard a_card, TrialOutcome.OutcomeType a_outcome)
    {
        Post("TrialComplete", "trial", a_card.CardData.Id, "outcome", a_outcome);
    }
    #endregion

    #region Combat
    public static void PostCombatSuccess()
    {
        Post("CombatSuccess");
    }

    public static void PostCombatFailure()
    {
        Post("CombatFailure");
    }

    public static void PostBossCombatSuccess()
    {
        Post("BossCombatSuccess");
    }

    public static void PostBossCombatFailure()
    {
        Post("BossCombatFailure");
    }
    #endregion

    #region Minigames
    public static void PostChanceComplete(ChanceCardTask a_task)
    {
        Post("ChanceComplete", "encounter", EncounterName);
    }

    public static void PostDiceComplete(DiceRollTask a_task)
    {
        Post("DiceComplete", "encounter", EncounterName);
    }

    public static void PostWheelComplete(WheelSpinTask a_task)
    {
        Post("WheelComplete", "encounter", EncounterName);
    }

    public static void PostPendulumComplete(PendulumTask a_task)
    {
        Post("PendulumComplete", "encounter", EncounterName);
    }
    #endregion

    #region Customisation
    public static void PostCustomisationChange(CustomisationCard.CustomisationType a_type, int a_value, bool a_firstTime)
    {
        Post("CustomisationChange", "type", a_type, "value", a_value, "firstTime", a_firstTime);
    }

    public static void PostCustomisationDuration(float a_seconds)
    {
        Post("CustomisationDuration", "seconds", a_seconds);
    }
    #endregion

    /// <summary>
    /// The encounter being played, which the minigames belong to.
    /// </summary>
    private static string EncounterName
    {
        get { return Encounter.Instance != null ? Encounter.Instance.name : string.Empty; }
    }

    /// <summary>
    /// Writes one event: a_values are name and value pairs.
    /// </summary>
    private static void Post(string a_event, params object[] a_values)
    {
        StringBuilder line = new StringBuilder();
        line.Append(DateTime.UtcNow.ToString("o")).Append('\t').Append(a_event);
        line.Append("\tchallenge=").Append(Challenge.Instance != null ? Challenge.Instance.name : string.Empty);
        for (int i = 0; i + 1 < a_values.Length; i += 2)
        {
            line.Append('\t').Append(a_values[i]).Append('=').Append(a_values[i + 1]);
        }
        line.Append('\n');

        File.AppendAllText(Path.Combine(Application.persistentDataPath, k_fileName), line.ToString());
    }
}
