using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The wheel of fortune as WheelSpinTask deals it by the task's shuffle type, in an encounter met
/// on the map.
/// </summary>
public class MinigameTests
{
    /// <summary>
    /// A wheel task of a_shuffle over the segments "gain" (the first two cards) and "loot" (the third).
    /// </summary>
    static WheelSpinTask Wheel(WheelSpinTask.SHUFFLE_TYPE a_shuffle, ChanceCard[] a_cards)
    {
        WheelSpinTask wheel = new WheelSpinTask();
        wheel.m_shuffleType = new BBParameter<WheelSpinTask.SHUFFLE_TYPE>(a_shuffle);
        WheelOfFortune.SegmentData gain = new WheelOfFortune.SegmentData { Id = "gain" };
        gain.BBCards.value = a_cards.Take(2).Select(c => new CardLink(c)).ToList();
        WheelOfFortune.SegmentData loot = new WheelOfFortune.SegmentData { Id = "loot" };
        loot.BBCards.value = a_cards.Skip(2).Select(c => new CardLink(c)).ToList();
        wheel.m_wheelData.Segments.Add(gain);
        wheel.m_wheelData.Segments.Add(loot);
        return wheel;
    }

    [Fact]
    public void TheWheelDealsItsListsRoundRobinOrListByListCycledToItsFewestSegments()
    {
        RunScene.Fresh();
        // Two wheels, one after the other, on a wheel of at least four segments.
        ChanceCard[] cards = new[] { "gold", "food", "sword" }.Select(id => CardTableScene.CardPrefab<ChanceCard>(id)).ToArray();
        EncounterTree tree = RunScene.Tree();
        tree.ConnectNodes(RunScene.Action(tree, Wheel(WheelSpinTask.SHUFFLE_TYPE.RoundRobin, cards)), RunScene.Action(tree, Wheel(WheelSpinTask.SHUFFLE_TYPE.ListByList, cards)));
        RunScene run = RunScene.Build(tree);
        run.Start();
        run.ChooseRoom();
        EngineLoop.RunFrames(200);
        CardTableScene.AssertNoErrors();
        WheelOfFortune wheel = run.Wheel;
        Assert.Same(wheel.SelectableGroup, RunScene.SelectedGroup);
        Assert.Equal(new[] { "gain", "loot", "gain", "gain" }, wheel.Segments.Select(s => s.Id).ToArray());
        Assert.Equal(new[] { "gold", "sword", "food", "gold" }, wheel.Segments.Select(s => s.card.CardData.Id).ToArray());
        // A chance card is made for each segment, the first card twice; the spread puts them on the wheel.
        Assert.Equal(wheel.Segments.Select(s => s.card).ToList(), wheel.CreatedChanceCards.Cast<Card>().ToList());
        Assert.NotSame(wheel.Segments[0].card, wheel.Segments[3].card);
        Assert.Equal(wheel.Segments.Select(s => s.card).ToList(), wheel.SpinContainer.Cards);

        // The player stops the first wheel; the second deals list by list.
        RunScene.Choose(wheel.SelectableGroup.DefaultSelectable, InControl.Key.S);
        for (int i = 0; i < 1200 && wheel.Segments.Select(s => s.Id).SequenceEqual(new[] { "gain", "loot", "gain", "gain" }); i++)
        {
            EngineLoop.RunFrame();
        }
        CardTableScene.AssertNoErrors();
        Assert.Equal(new[] { "gain", "gain", "loot", "gain" }, wheel.Segments.Select(s => s.Id).ToArray());
        Assert.Equal(new[] { "gold", "food", "sword", "gold" }, wheel.Segments.Select(s => s.card.CardData.Id).ToArray());
    }
}
