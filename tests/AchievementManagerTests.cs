using NodeCanvas;
using NodeCanvas.Framework;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The achievement counts that encounters report through AddAchievementCountTask, kept in the
/// player's platform stats, and none from a slot played with mods (GameState_Profile).
/// </summary>
public class AchievementManagerTests
{
    private const string k_stat = "ACH_TEST_COUNT";

    private static int Stat()
    {
        int count;
        SteamUserStats.GetStat(k_stat, out count);
        return count;
    }

    private static Status ReportCount(int a_value)
    {
        AddAchievementCountTask task = new AddAchievementCountTask();
        TestEngine.Set(task, "m_id", (BBParameter<string>)k_stat);
        TestEngine.Set(task, "m_value", (BBParameter<int>)a_value);
        Blackboard blackboard = new GameObject("board").AddComponent<Blackboard>();
        return task.ExecuteAction(Agent.Null, blackboard, null);
    }

    [Fact]
    public void AnEncountersAchievementCountAddsToThePlatformStatUntilAchievementsAreDisabled()
    {
        TestEngine.Fresh();
        new GameObject("SteamManager").AddComponent<SteamManager>();
        AchievementManager achievements = new GameObject("AchievementManager").AddComponent<AchievementManager>();
        int start = Stat();

        Assert.Equal(Status.Success, ReportCount(2));
        Assert.Equal(Status.Success, ReportCount(3));
        Assert.Equal(start + 5, Stat());

        achievements.DisableAchievements();
        Assert.Equal(Status.Success, ReportCount(4));
        Assert.Equal(start + 5, Stat());
    }
}
