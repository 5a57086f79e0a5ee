using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;
using Xunit;

/// <summary>
/// What a challenge run rests on: the challenge sets and their tiers as the challenge map reads
/// them, the objectives that the challenge's graphs move on, the rule changes that its tasks put on
/// the player, and the boss cards of its trials.
/// </summary>
public class ChallengeTests
{
    static ChallengeCard ChallengeCardPrefab(string a_id)
    {
        // The challenge's data id is what the profile's challenge data is matched on.
        Challenge challenge = AdventureScene.Prefab<Challenge>("Challenge " + a_id, c => TestEngine.Set(c, "m_data", new ChallengeData { Id = a_id }));
        return AdventureScene.CardPrefab<ChallengeCard>("card " + a_id, c => TestEngine.Set(c, "m_challengePrefab", challenge));
    }

    /// <summary>
    /// A challenge set asset named a_name, with one tier a child for each requisite.
    /// </summary>
    static ChallengeSet ChallengeSetPrefab(string a_name, int[] a_requisites, ChallengeCard[][] a_challenges)
    {
        // Tier i takes a_requisites[i] and a_challenges[i], so a_challenges needs at least as many
        // entries as a_requisites. Tiers are listed in order, so a tier's index is its place in
        // the list.
        return AdventureScene.Prefab<ChallengeSet>(a_name, set =>
        {
            TestEngine.Set(set, "m_id", a_name);
            for (int i = 0; i < a_requisites.Length; i++)
            {
                ChallengeTier tier = SceneLoader.Add<ChallengeTier>(set.gameObject, "Tier " + i);
                TestEngine.Set(tier, "m_requisite", a_requisites[i]);
                TestEngine.Set(tier, "m_challengeCardPrefabs", a_challenges[i].ToList());
                set.ChallengeTiers.Add(tier);
            }
        });
    }

    [Fact]
    public void ChallengeTiersOpenAsTheProfilesCompletedChallengesReachTheirRequisites()
    {
        CardFixture.Setup();
        ProfileManager profileManager = AdventureScene.Create<ProfileManager>("ProfileManager");
        profileManager.SetPlayerProfile(0);
        ProfileData profile = profileManager.Profile;
        ChallengeCard first = ChallengeCardPrefab("first");
        ChallengeCard second = ChallengeCardPrefab("second");
        ChallengeCard third = ChallengeCardPrefab("third");
        ChallengeCard last = ChallengeCardPrefab("last");
        ChallengeSet game = ChallengeSetPrefab("ChallengeSet_Game", new[] { 0, 2, 3 }, new[] { new[] { first, second }, new[] { third }, new[] { last } });
        ChallengeSet dlc = ChallengeSetPrefab("ChallengeSet_DLC", new[] { 0 }, new[] { new[] { ChallengeCardPrefab("extra") } });
        AssetManager.Instance.ChallengeSets.Add(dlc);
        // The game set is picked below although the DLC set is listed first.
        AssetManager.Instance.ChallengeSets.Add(game);
        ChallengeManager manager = AdventureScene.Create<ChallengeManager>("ChallengeManager");

        // As GameState_Profile does once the profile is loaded.
        manager.PopulateChallengeSets();
        Assert.Same(game, manager.ChallengeSet);
        Assert.Same(first, manager.FirstCampaignChallengeCard);
        // With no challenge data in the profile, customising on the map stays closed.
        Assert.False(manager.CanCustomiseOnMap());

        profile.ChallengeData.Add(new ChallengeData { Id = "first", TimesAttempted = 2, TimesCompleted = 1 });
        profile.ChallengeData.Add(new ChallengeData { Id = "third", TimesAttempted = 1 });
        // One completed challenge is below the requisite of 2, so only the first tier is open.
        Assert.Same(game.ChallengeTiers[0], game.GetHighestAvailableTier(profile.ChallengeData));
        Assert.Same(game.ChallengeTiers[1], game.GetNextLockedTier(profile.ChallengeData));
        // Counted without the flag, only the open tier's two challenges count; with it, all four
        // do.
        Assert.Equal(2, manager.NumChallenges("ChallengeSet_Game", false));
        Assert.Equal(4, manager.NumChallenges("ChallengeSet_Game", true));
        Assert.True(manager.CanCustomiseOnMap());

        // Completing the second challenge (twice counts once) opens the next tier.
        profile.ChallengeData.Add(new ChallengeData { Id = "second", TimesCompleted = 2 });
        // Cleared so the manager reads the new completion below.
        manager.ClearChallengeSetCaches();
        Assert.Same(game.ChallengeTiers[1], game.GetHighestAvailableTier(profile.ChallengeData));
        Assert.Same(game.ChallengeTiers[2], game.GetNextLockedTier(profile.ChallengeData));
        // Two tiers are now open: 2 + 1 challenges.
        Assert.Equal(3, manager.NumChallenges("ChallengeSet_Game", false));

        ChallengeSet foundSet;
        int tierIndex;
        Assert.True(ChallengeSet.FindChallengeSetAndTierIndex(game.ChallengeTiers[2], out foundSet, out tierIndex));
        Assert.Same(game, foundSet);
        Assert.Equal(2, tierIndex);

        // A section of the map switches set by its name; an unknown name keeps the set.
        manager.SetChallengeSet(ChallengeManager.ChallengeSetNames.ChallengeSet_DLC.ToString());
        Assert.Same(dlc, manager.ChallengeSet);
        manager.SetChallengeSet("ChallengeSet_Mod");
        Assert.Same(dlc, manager.ChallengeSet);
        // The DLC set's only tier holds one challenge.
        Assert.Equal(1, manager.NumChallenges("ChallengeSet_DLC", false));
    }

    [Fact]
    public void ObjectiveTasksMoveTheChannelAndSetItsCurrentObjectiveWhichItsSaveRestores()
    {
        TestEngine.Fresh();
        ObjectiveChannel channel = new ObjectiveChannel();
        channel.Objectives.Add(new ObjectiveChannel.Objective());
        channel.Objectives.Add(new ObjectiveChannel.Objective());
        Blackboard blackboard = AdventureScene.Create<Blackboard>("Challenge board");
        blackboard.SetValue("goals", channel);
        // Index 1 is the second of the two objectives.
        blackboard.SetValue("next", 1);

        SetObjectiveIndexTask setIndex = new SetObjectiveIndexTask();
        setIndex.m_channel = new BBParameter<ObjectiveChannel> { name = "goals" };
        setIndex.m_targetIndex = new BBParameter<int> { name = "next" };
        SetObjectiveStateTask complete = new SetObjectiveStateTask();
        complete.m_channel = new BBParameter<ObjectiveChannel> { name = "goals" };
        complete.m_state = ObjectiveChannel.Objective.StateType.Complete;
        ConditionTaskCheckObjectiveChannelIndex pastFirst = new ConditionTaskCheckObjectiveChannelIndex();
        pastFirst.m_channel = new BBParameter<ObjectiveChannel> { name = "goals" };
        pastFirst.m_checkType = CompareMethod.GreaterThan;
        pastFirst.m_index = new BBParameter<int>(0);

        // No objective is current yet: setting a state changes none.
        Assert.Null(channel.CurrentObjective);
        complete.ExecuteAction(Agent.Null, blackboard, null);
        Assert.All(channel.Objectives, o => Assert.Equal(ObjectiveChannel.Objective.StateType.InProgress, o.State));
        // Index 0 is not past the first.
        Assert.False(pastFirst.CheckCondition(Agent.Null, blackboard, null));

        setIndex.ExecuteAction(Agent.Null, blackboard, null);
        // Reset before running the same task again, so this run starts from a fresh status.
        complete.ResetStatus();
        complete.ExecuteAction(Agent.Null, blackboard, null);
        Assert.Same(channel.Objectives[1], channel.CurrentObjective);
        Assert.Equal(ObjectiveChannel.Objective.StateType.Complete, channel.Objectives[1].State);
        Assert.True(pastFirst.CheckCondition(Agent.Null, blackboard, null));

        // Index 2 lies past the two objectives given; the saved states below show a third
        // objective holding Failed.
        blackboard.SetValue("next", 2);
        setIndex.ResetStatus();
        setIndex.ExecuteAction(Agent.Null, blackboard, null);
        complete.m_state = ObjectiveChannel.Objective.StateType.Failed;
        complete.ResetStatus();
        complete.ExecuteAction(Agent.Null, blackboard, null);

        // As the challenge saves its progress and loads it into its channels again.
        ObjectiveChannelData saved = channel.Save();
        ObjectiveChannel loaded = new ObjectiveChannel();
        loaded.Objectives.Add(new ObjectiveChannel.Objective());
        loaded.Objectives.Add(new ObjectiveChannel.Objective());
        // Loading brings back the third objective, though this channel starts with two. Objective
        // 0 was never current and stays in progress.
        loaded.Load(saved);
        Assert.Equal(2, loaded.Index);
        Assert.Equal(new[] { ObjectiveChannel.Objective.StateType.InProgress, ObjectiveChannel.Objective.StateType.Complete, ObjectiveChannel.Objective.StateType.Failed },
            loaded.Objectives.Select(o => o.State).ToArray());
    }

    [Fact]
    public void RuleChangeTasksEquipAnInstanceOfTheLinkedRuleChangeAndTakeItOffAgain()
    {
        CardFixture.Setup();
        Player player = AdventureScene.Player();
        RuleChange prefab = AdventureScene.Prefab<RuleChange>("NoHealing", r =>
        {
            TestEngine.Set(r, "m_id", "no_healing");
            TestEngine.Set(r, "m_assetGuid", "guid-no_healing");
        });
        AssetManager.Instance.RuleChanges.Add(prefab);
        RuleChangeLink prefabLink = new RuleChangeLink();
        prefabLink.Set(prefab);
        Blackboard blackboard = AdventureScene.Create<Blackboard>("Encounter board");
        blackboard.SetValue("created", new RuleChangeLink());

        CreateAndAddRuleChangeTask create = new CreateAndAddRuleChangeTask();
        create.m_target = new BBParameter<RuleChangeLink> { name = "created" };
        List<RuleChange> equipped = player.RuleChangesData.RuleChanges;
        for (int i = 0; i < 2; i++)
        {
            create.ResetStatus();
            // Each run equips a new instance made from the linked prefab, not the prefab itself.
            Assert.Equal(NodeCanvas.Status.Success, create.ExecuteAction(Agent.Make(prefabLink), blackboard, null));
        }
        Assert.Equal(2, equipped.Count);
        Assert.DoesNotContain(prefab, equipped);
        Assert.All(equipped, r => Assert.Equal("no_healing", r.AssetId));
        RuleChangeLink created = (RuleChangeLink)blackboard.GetVariable("created", typeof(RuleChangeLink)).value;
        // The board holds the instance made by the last run.
        Assert.Same(equipped[1], created.Resolve());

        // Found from the prefab: the equipped rule change of its asset goes.
        RuleChange firstEquipped = equipped[0];
        // Removing through the prefab takes away the first equipped instance of that asset,
        // leaving the one on the board.
        Assert.Equal(NodeCanvas.Status.Success, new RemoveRuleChangeFromPrefabTask().ExecuteAction(Agent.Make(prefabLink), blackboard, null));
        Assert.Equal(new List<RuleChange> { created.Resolve() }, equipped);
        Assert.NotSame(firstEquipped, equipped[0]);

        Assert.Equal(NodeCanvas.Status.Success, new RemoveRuleChangeTask().ExecuteAction(Agent.Make(created), blackboard, null));
        Assert.Empty(equipped);
        // Removing a rule change no longer equipped still succeeds and changes nothing.
        Assert.Equal(NodeCanvas.Status.Success, new RemoveRuleChangeTask().ExecuteAction(Agent.Make(created), blackboard, null));
        Assert.Empty(equipped);
    }

    [Fact]
    public void TrialBossCardsTakeAHarderVariantAndMoreSupportsOfTheSupportFactionAtHigherDifficulty()
    {
        CardFixture.Setup();
        MonsterCard[] bosses = Enumerable.Range(0, 3).Select(i => AdventureScene.CardPrefab<MonsterCard>("ogre boss " + i)).ToArray();
        MonsterCard ogre = AdventureScene.CardPrefab<MonsterCard>("ogre");
        MonsterCard goblin = AdventureScene.CardPrefab<MonsterCard>("goblin");
        TrialBossManager bossManager = new TrialBossManager();
        TestEngine.Set(bossManager, "m_factions", new List<TrialBossManager.FactionMonsters>
        {
            new TrialBossManager.FactionMonsters { Faction = CreatureType.Ogre, BossVariants = bosses.ToList(), Supports = new List<MonsterCard> { ogre } },
            new TrialBossManager.FactionMonsters { Faction = CreatureType.Goblin, Supports = new List<MonsterCard> { goblin } },
        });
        // Support counts run 1, 1, 2, 2, 3.
        TestEngine.Set(bossManager, "m_supportCounts", new[] { 1, 1, 2, 2, 3 });
        TestEngine.Set(CardManager.Instance, "m_trialBossManager", bossManager);
        AdventureScene.Create<BossNames>("BossNames");

        Blackboard blackboard = AdventureScene.Create<Blackboard>("Trial board");
        blackboard.SetValue("boss", new CardLink());
        blackboard.SetValue("supports", new List<CardLink>());
        blackboard.SetValue("supportFaction", CreatureType.NONE);
        CreateTrialBossCardsTask task = new CreateTrialBossCardsTask();
        task.m_faction = new BBParameter<CreatureType>(CreatureType.Ogre);
        task.m_supportFaction = new BBParameter<CreatureType>(CreatureType.Goblin);
        task.m_bossCardTarget = new BBParameter<CardLink> { name = "boss" };
        task.m_supportCardsTarget = new BBParameter<List<CardLink>> { name = "supports" };
        task.m_supportFactionOutput = new BBParameter<CreatureType> { name = "supportFaction" };

        int previousSupports = 0;
        for (int difficulty = 0; difficulty <= Trial.MaxDifficulty; difficulty++)
        {
            task.m_difficulty = new BBParameter<int>(difficulty);
            // Reset so each difficulty starts the task from a fresh status.
            task.ResetStatus();
            Assert.Equal(NodeCanvas.Status.Success, task.ExecuteAction(Agent.Null, blackboard, null));
            CardLink boss = (CardLink)blackboard.GetVariable("boss", typeof(CardLink)).value;
            List<CardLink> supports = (List<CardLink>)blackboard.GetVariable("supports", typeof(List<CardLink>)).value;
            if (difficulty == 0)
            {
                // The easiest difficulty takes the first boss variant.
                Assert.Same(bosses[0], boss.Resolve());
            }
            if (difficulty == Trial.MaxDifficulty)
            {
                // The top difficulty takes the last variant.
                Assert.Same(bosses[2], boss.Resolve());
            }
            // The support faction is drawn among the values that share its faction (All too).
            CreatureType supportFaction = (CreatureType)blackboard.GetVariable("supportFaction", typeof(CreatureType)).value;
            Assert.True(supportFaction == CreatureType.Goblin || supportFaction == CreatureType.All);
            // There is always at least one support, and never fewer than at the difficulty before.
            Assert.True(supports.Count >= Mathf.Max(1, previousSupports));
            // Under All, ogre supports may appear as well as goblins.
            Assert.All(supports, s => Assert.Contains(s.Resolve(), supportFaction == CreatureType.Goblin ? new Card[] { goblin } : new Card[] { goblin, ogre }));
            previousSupports = supports.Count;
            // Emptied so the next count holds only that run's supports.
            blackboard.SetValue("supports", new List<CardLink>());
        }
        // The top difficulty gives more than one support.
        Assert.True(previousSupports > 1);
    }
}
