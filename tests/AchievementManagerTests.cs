using System;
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

    /// <summary>
    /// A player saved on a slot played with mods: at the start screen the counts add up; Continue
    /// goes through the mods dialog, whose Play enters GameState_Profile, and from then on the
    /// counts add nothing.
    /// </summary>
    [Fact]
    public void AnEncountersAchievementCountAddsToThePlatformStatUntilASlotWithModsIsPlayed()
    {
        Fentera.Data.ProfileCollectionData collection = CardTableScene.Collection(new Fentera.Data.ProfileData());
        collection.Slots[0].UsesMods = true;
        CardTableScene.Fresh(collection);
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(3600));
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        StartScreenMenuTests.RunUntil(() => selection.HoveredObject != null, 600);
        int start = Stat();

        Assert.Equal(Status.Success, ReportCount(2));
        Assert.Equal(Status.Success, ReportCount(3));
        Assert.Equal(start + 5, Stat());

        Assert.Equal("Continue", selection.HoveredObject.name);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        StartScreenMenuTests.RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Play", 600);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        StartScreenMenuTests.RunUntil(() => Boot.StatesEntered.Contains("GameState_Profile"), 600);
        EngineLoop.RunFrame();

        Assert.Equal(Status.Success, ReportCount(4));
        Assert.Equal(start + 5, Stat());
    }
}
