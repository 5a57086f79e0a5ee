using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// A run's map: dealt as the game state of the map takes up the run saved, moved on by choosing a
/// slot, and the encounter met there run to its page, whose option the player picks, or through
/// a card that it activates.
/// </summary>
public class MapEncounterTests
{
    /// <summary>
    /// A node of a_tree that adds a_gold to the player's gold.
    /// </summary>
    private static ActionNode GoldNode(EncounterTree a_tree, int a_gold)
    {
        SetGoldTask task = new SetGoldTask();
        task.Operation = ParadoxNotion.OperationMethod.Add;
        task.valueB = new BBParameter<int>(a_gold);
        task.m_announce = new BBParameter<bool>(false);
        return RunScene.Action(a_tree, task);
    }

    [Fact]
    public void TheMapDealtMovesOnToAnEncounterWhosePageRunsTheOptionPicked()
    {
        RunScene.Fresh();
        // The encounter: a page with two options, 5 gold or 50 gold.
        EncounterTree tree = RunScene.Tree();
        PageNode page = tree.AddNode<PageNode>();
        tree.ConnectNodes(page, GoldNode(tree, 5));
        tree.ConnectNodes(page, GoldNode(tree, 50));
        RunScene run = RunScene.Build(tree);

        run.Start();
        CardTableScene.AssertNoErrors();
        Assert.Same(run.Map.MapLayout.Entry, run.Map.PlayerCounter.CurrentSlot);
        Assert.Equal("room", run.Room.TopCard.CardData.Id);
        Assert.Same(run.Map.SelectableGroup, RunScene.SelectedGroup);

        run.EnterRoom();
        CardTableScene.AssertNoErrors();
        Assert.Same(run.Room, run.Map.PlayerCounter.CurrentSlot);
        Assert.NotNull(Encounter.Instance);
        Assert.Same(run.Options, RunScene.SelectedGroup);

        // The second option (navigated to) is picked: 50 gold.
        RunScene.Choose(run.OptionButtons[1], InControl.Key.S);
        EngineLoop.RunFrames(300);
        CardTableScene.AssertNoErrors();
        Assert.Equal(50, Player.Instance.Gold.Get());
        Assert.Null(Encounter.Instance);
        Assert.Same(run.Map.SelectableGroup, RunScene.SelectedGroup);
    }

    [Fact]
    public void AGainCardThatTheEncounterActivatesRunsItsFortuneAndTheEncounterGoesOn()
    {
        RunScene.Fresh();
        // The gain: its fortune adds 10 gold.
        SetGoldTask fortune = new SetGoldTask { Operation = ParadoxNotion.OperationMethod.Add, valueB = new BBParameter<int> { value = 10 }, valueC = new BBParameter<int>() };
        FortuneCard gain = CardTableScene.Content("cards", CardKindTests.FortunePrefab("purse", FortuneCard.FortuneType.Gain, fortune));

        // The encounter makes a gain card, activates it, then adds 100 gold.
        EncounterTree tree = RunScene.Tree();
        InstantiateCardTask make = new InstantiateCardTask();
        make.overrideAgent = new BBParameter<object>(new CardLink(gain));
        make.m_storeIn = new BBParameter<CardLink> { name = "gain" };
        AddCardToEncounterContainerTask activate = new AddCardToEncounterContainerTask();
        activate.overrideAgent = new BBParameter<object> { name = "gain" };
        ActionNode makeNode = RunScene.Action(tree, make);
        ActionNode activateNode = RunScene.Action(tree, activate);
        tree.ConnectNodes(makeNode, activateNode);
        tree.ConnectNodes(activateNode, GoldNode(tree, 100));
        RunScene run = RunScene.Build(tree, b => b.SetValue("gain", new CardLink()));

        run.Start();
        run.EnterRoom();
        CardTableScene.AssertNoErrors();
        Assert.Equal(110, Player.Instance.Gold.Get());
        Assert.Null(Encounter.Instance);
        Assert.Same(run.Map.SelectableGroup, RunScene.SelectedGroup);
    }
}
