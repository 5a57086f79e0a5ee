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

    private static void RunUntil(Func<bool> a_condition, int a_maxFrames)
    {
        for (int i = 0; i < a_maxFrames && !a_condition(); i++)
            EngineLoop.RunFrame();
        Assert.True(a_condition());
    }

    private static void Press(Action<bool> a_key)
    {
        a_key(true);
        EngineLoop.RunFrame();
        a_key(false);
        EngineLoop.RunFrames(2);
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
        RunUntil(() => selection.HoveredObject != null, 600);
        int start = Stat();

        Assert.Equal(Status.Success, ReportCount(2));
        Assert.Equal(Status.Success, ReportCount(3));
        Assert.Equal(start + 5, Stat());

        Assert.Equal("Continue", selection.HoveredObject.name);
        Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Play", 600);
        Press(p => Input.SetKey(KeyCode.Return, p));
        RunUntil(() => Boot.StatesEntered.Contains("GameState_Profile"), 600);
        EngineLoop.RunFrame();

        Assert.Equal(Status.Success, ReportCount(4));
        Assert.Equal(start + 5, Stat());
    }
}
