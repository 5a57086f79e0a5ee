using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// Encounters met on the map that run a minigame's task: the dice, the wheel of fortune and the
/// pendulum, played through the player's input, their results going on through the encounter's
/// tree.
/// </summary>
public class MinigameEncounterTests
{
    /// <summary>
    /// A task that adds to the player's gold: a_gold, or the blackboard's variable a_variable.
    /// </summary>
    private static SetGoldTask Gold(int a_gold, string a_variable = null)
    {
        SetGoldTask task = new SetGoldTask();
        task.Operation = ParadoxNotion.OperationMethod.Add;
        task.valueB = a_variable != null ? new BBParameter<int> { name = a_variable } : new BBParameter<int>(a_gold);
        task.m_announce = new BBParameter<bool>(false);
        return task;
    }

    [Fact]
    public void TheDiceAreRolledRerolledAsMarkedAndTheirTotalGoesOn()
    {
        RunScene.Fresh();
        // A target no roll reaches, one reroll, then the total as gold.
        EncounterTree tree = RunScene.Tree();
        DiceRollTask dice = new DiceRollTask();
        dice.m_target = new BBParameter<int>(19);
        dice.m_bonusRerolls = new BBParameter<int>(1);
        dice.m_result = new BBParameter<int> { name = "total" };
        tree.ConnectNodes(RunScene.Action(tree, dice), RunScene.Action(tree, Gold(0, "total")));
        RunScene run = RunScene.Build(tree, b => b.SetValue("total", 0));
        run.Start();
        run.EnterRoom();
        CardTableScene.AssertNoErrors();

        // The player marks the middle die and rerolls it (the nav bar's F3).
        DiceRoller roller = run.DiceRoller;
        Assert.Same(roller.SelectableGroup, RunScene.SelectedGroup);
        Assert.Equal(3, roller.ActiveDice.Count);
        Die marked = roller.ActiveDice[1];
        RunScene.Choose(marked.GetComponent<UISelectable>(), InControl.Key.D, InControl.Key.D);
        Assert.True(marked.Marked);
        Quaternion[] before = roller.ActiveDice.Select(d => d.transform.rotation).ToArray();
        NavBarButton reroll = UI2D.Instance.PrimaryNavBar.GetComponentsInChildren<NavBarButton>().First(b => b.name == "m_f3Button" && b.gameObject.activeInHierarchy);
        CardTableScene.PointAndClick(reroll);
        EngineLoop.RunFrames(300);
        CardTableScene.AssertNoErrors();
        Assert.Equal(before[0], roller.ActiveDice[0].transform.rotation);
        Assert.Equal(before[2], roller.ActiveDice[2].transform.rotation);
        int total = roller.ActiveDice.Sum(d => d.GetSideValue(Vector3.up));

        // No roll is left: the player carries on.
        Assert.Same(roller.SelectableGroup, RunScene.SelectedGroup);
        RunScene.Choose(roller.SelectableGroup.DefaultSelectable, InControl.Key.A);
        EngineLoop.RunFrames(300);
        CardTableScene.AssertNoErrors();
        Assert.Null(Encounter.Instance);
        Assert.Equal(total, Player.Instance.Gold.Get());
        Assert.True(total >= 3);
    }

    [Fact]
    public void TheWheelFlickedByTheDealerStopsWhenThePlayerPressesAndItsExitGoesOn()
    {
        RunScene.Fresh();
        // Two segments of chance cards, made for the wheel; on exit, 7 gold.
        ChanceCard lucky = CardTableScene.CardPrefab<ChanceCard>("lucky");
        ChanceCard unlucky = CardTableScene.CardPrefab<ChanceCard>("unlucky");
        EncounterTree tree = RunScene.Tree();
        WheelSpinTask wheel = new WheelSpinTask();
        foreach (ChanceCard chance in new[] { lucky, unlucky })
        {
            WheelOfFortune.SegmentData segment = new WheelOfFortune.SegmentData { Id = chance.CardData.Id };
            segment.BBCards.value = new System.Collections.Generic.List<CardLink> { new CardLink(chance) };
            wheel.m_wheelData.Segments.Add(segment);
        }
        wheel.m_exitActionTask = Gold(7);
        RunScene.Action(tree, wheel);
        RunScene run = RunScene.Build(tree);
        run.Start();
        // The dealer's flick (its "wheel_spin" event, not the wait for it to fail) spins the
        // wheel up to speed: then the player's press stops it.
        run.ChooseRoom();
        EngineLoop.RunFrames(200);
        CardTableScene.AssertNoErrors();
        Assert.Same(run.Wheel.SelectableGroup, RunScene.SelectedGroup);
        Assert.Equal(new[] { "lucky", "unlucky", "lucky", "unlucky" }, run.Wheel.Segments.Select(s => s.card.CardData.Id).ToArray());
        Card[] dealt = run.Wheel.Segments.Select(s => s.card).ToArray();
        RunScene.Choose(run.Wheel.SelectableGroup.DefaultSelectable, InControl.Key.S);
        EngineLoop.RunFrames(600);
        CardTableScene.AssertNoErrors();
        Assert.Null(Encounter.Instance);
        Assert.Equal(7, Player.Instance.Gold.Get());
        Assert.Empty(run.Wheel.SpinContainer.Cards);
        Assert.All(dealt, c => Assert.NotSame(run.Wheel.SpinContainer, c.Container));
    }

    [Fact]
    public void ThePendulumStoppedByThePlayerOverTheBestZoneTakesTheEncountersBranchForIt()
    {
        RunScene.Fresh();
        // Five zones, the best in the middle; a huge success gives 50 gold, else 5.
        EncounterTree tree = RunScene.Tree();
        PendulumTask pendulum = new PendulumTask();
        pendulum.m_chanceVar = new BBParameter<ChanceType> { name = "chance" };
        PendulumZoneGroup.Data zones = new PendulumZoneGroup.Data();
        foreach (ChanceType type in new[] { ChanceType.HugeFailure, ChanceType.Success, ChanceType.HugeSuccess, ChanceType.Success, ChanceType.Failure })
        {
            zones.Zones.Add(new BBParameter<ChanceType>(type));
        }
        pendulum.m_pendulumData.ZoneGroupData.Add(zones);
        ActionNode swing = RunScene.Action(tree, pendulum);
        JunctionNode result = tree.AddNode<JunctionNode>();
        tree.ConnectNodes(swing, result);
        tree.ConnectNodes(result, RunScene.Action(tree, Gold(50)));
        tree.ConnectNodes(result, RunScene.Action(tree, Gold(5)));
        ConditionTaskChance best = new ConditionTaskChance();
        best.m_sourceChanceType = new BBParameter<ChanceType> { name = "chance" };
        best.m_chanceType = ChanceType.HugeSuccess;
        result.m_conditions[0] = best;
        RunScene run = RunScene.Build(tree, b => b.SetValue("chance", ChanceType.HugeFailure));
        run.Start();
        run.ChooseRoom();
        for (int i = 0; i < 600 && RunScene.SelectedGroup != run.Pendulum.SelectableGroup; i++)
        {
            EngineLoop.RunFrame();
        }
        CardTableScene.AssertNoErrors();
        Assert.Same(run.Pendulum.SelectableGroup, RunScene.SelectedGroup);

        // Half a sweep on, the beam hangs straight down over the middle zone.
        EngineLoop.RunFrames(29);
        RunScene.Choose(run.Pendulum.SelectableGroup.DefaultSelectable, InControl.Key.S);
        EngineLoop.RunFrames(600);
        CardTableScene.AssertNoErrors();
        Assert.Null(Encounter.Instance);
        Assert.Equal(50, Player.Instance.Gold.Get());
    }
}
