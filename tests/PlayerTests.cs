using NodeCanvas;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The player through a run of a challenge as the game drives it: the EatTask of the encounters,
/// the poison's steps, the death checks of the map and the dungeon, and the stats held back in
/// combat. The food used at each step on the map is PlayerCounterTests'.
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// A fresh engine with the game, a challenge in its dungeon and the player, the run started.
    /// Eating takes 2 food for 5 health, starving costs 10; poison takes a stack every 2 steps, half
    /// the health with it, and eating heals half as much while poisoned. The game holds none of its
    /// states: the way from the dungeon's end into GameState_Post is EndOfRunTests' and LevelOutTests'.
    /// </summary>
    private static Player StartRun(int a_food, float a_health)
    {
        TestEngine.Fresh();

        GameObject gameObject = new GameObject("Game");
        gameObject.SetActive(false);
        TestEngine.Set(gameObject.AddComponent<Game>(), "m_gameStates", new GameState[0]);
        gameObject.SetActive(true);

        PoisonData poison = (PoisonData)ScriptableObject.CreateInstance(typeof(PoisonData));
        poison.PoisonStepsPerStack = 2;
        poison.PoisonDamagePercent = 0.5f;
        poison.PoisonFoodHealingModifier = 0.5f;

        GameObject challengeObject = new GameObject("Challenge");
        challengeObject.SetActive(false);
        Challenge challenge = challengeObject.AddComponent<Challenge>();
        TestEngine.Set(challenge, "m_startingMaxHealth", 100f);
        TestEngine.Set(challenge, "m_startingHealth", a_health);
        TestEngine.Set(challenge, "m_startingFood", a_food);
        TestEngine.Set(challenge, "m_eatAmount", (BBParameter<int>)2);
        TestEngine.Set(challenge, "m_healthFromEating", (BBParameter<float>)5f);
        TestEngine.Set(challenge, "m_healthFromStarving", (BBParameter<float>)(-10f));
        TestEngine.Set(challenge, "m_poisonData", poison);
        Dungeon dungeonPrefab = EngineLoop.CreatePrefab("Dungeon").AddComponent<Dungeon>();
        TestEngine.Set(dungeonPrefab, "m_dungeonDifficultyLink", new DungeonDifficultyLink());
        TestEngine.Set(challenge, "m_dungeonPrefab", dungeonPrefab);
        challengeObject.SetActive(true);
        challenge.Load(null, new Fentera.Data.ChallengeData());

        Player player = new GameObject("Player").AddComponent<Player>();
        EngineLoop.RunFrame();
        player.Reset();
        return player;
    }

    private static Status Eat()
    {
        Blackboard blackboard = new GameObject("board").AddComponent<Blackboard>();
        return new EatTask().ExecuteAction(Agent.Null, blackboard, null);
    }

    [Fact]
    public void TheEatTaskEatsTheChallengesFoodForHealthAndLessWhilePoisoned()
    {
        Player player = StartRun(5, 50f);

        Assert.Equal(Status.Success, Eat());
        Assert.Equal(3, player.Food.Get());
        Assert.Equal(55f, player.Health.Get());

        // The two steps of food take a stack (half of 55), then the half-heal of the stack left.
        player.AddPoisonStacks(2);
        Assert.Equal(Status.Success, Eat());
        Assert.Equal(1, player.Food.Get());
        Assert.Equal(1, player.Poison.Get());
        Assert.Equal(30f, player.Health.Get());

        // Too little food: nothing eaten, the task still ends.
        Assert.Equal(Status.Success, Eat());
        Assert.Equal(1, player.Food.Get());
        Assert.Equal(30f, player.Health.Get());
    }

    [Fact]
    public void AnEncounterShorteningThePoisonStepsTakesTheStacksAlreadyDue()
    {
        Player player = StartRun(10, 80f);
        player.AddPoisonStacks(2);
        player.UseFuel();
        int poisoned = 0;
        player.OnPoison += () => poisoned++;

        SetPoisonStepsPerStack task = new SetPoisonStepsPerStack();
        task.Modifiable = SetModifiableFloatTaskTemplate.ModifiableType.Base;
        task.Operation = ParadoxNotion.OperationMethod.Set;
        task.valueB = 1f;
        task.valueC = 0f;
        Blackboard blackboard = new GameObject("board").AddComponent<Blackboard>();
        Assert.Equal(Status.Success, task.ExecuteAction(Agent.Null, blackboard, null));

        Assert.Equal(1, player.PoisonStepsPerStack_Value);
        Assert.Equal(1, poisoned);
        Assert.Equal(1, player.Poison.Get());
        Assert.Equal(0, player.PoisonCounter.Get());
        Assert.Equal(40f, player.Health.Get());
    }

    [Fact]
    public void TheRunEndsOnlyOnceThePlayerCannotGoOnWithHowItEnded()
    {
        Player player = StartRun(0, 10f);
        int callbacks = 0;

        Assert.False(player.TryEndRun(PlayerDeathType.Starvation, () => callbacks++));
        Assert.Equal(0, callbacks);

        // Starved to death on the map: the map's check ends the run.
        player.UseFuel();
        Assert.False(player.CanContinueRun());
        Assert.True(player.TryEndRun(PlayerDeathType.Starvation, () => callbacks++));
        Assert.Equal(1, callbacks);
        Assert.Equal(PlayerDeathType.Starvation, player.DeathType);
        Assert.Equal(PlayerEndRunType.Death, player.EndRunType);

        // The next run starts afresh; killed in combat, a death in combat from then on and when the
        // combat is over (the run's end after it is LevelOutTests').
        player.Reset();
        Assert.True(player.CanContinueRun());
        Assert.Equal(PlayerEndRunType.Challenge, player.EndRunType);
        player.SetStatsCombatMode(true);
        player.Health.Set(0f);
        Assert.Equal(PlayerDeathType.Combat, player.DeathType);
        Assert.Equal(PlayerEndRunType.Death, player.EndRunType);
        player.SetStatsCombatMode(false);
        Assert.Equal(PlayerDeathType.Combat, player.DeathType);
    }

    [Fact]
    public void ScoreAndStatsGainedInCombatCountOnlyOnceTheQueueIsApplied()
    {
        Player player = StartRun(5, 50f);
        int scored = 0;
        bool applied = false;

        player.SetStatsCombatMode(true);
        player.AddScore(ScoreCategoryEnum.CompletedTrialCards, "trial", 30, true, null, () => scored++);
        player.AddScore(ScoreCategoryEnum.TrialX, "bonus", 5, false, null, null);
        player.Food.Set(8);
        player.Health.Set(30f);
        Assert.Equal(1, scored);
        Assert.Equal(5, player.Food.Get());
        Assert.Equal(30f, player.Health.Get());

        player.SetStatsCombatMode(false);
        player.ApplyQueuedStats(() => applied = true);
        Assert.True(applied);
        Assert.Equal(8, player.Food.Get());
        Assert.Equal(35, player.Save().Points);
        ScoreData.Entry entry = Assert.Single(player.RunScore.Entries);
        Assert.Equal(ScoreCategoryEnum.CompletedTrialCards, entry.Category);
        Assert.Equal("trial", entry.Id);
        Assert.Equal(30, entry.Value);
    }
}
