using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The wheel of fortune as WheelSpinTask deals, spins, stops and nudges it.
/// </summary>
public class MinigameTests
{
    /// <summary>
    /// The wheel on the wheel spin container, with the fewest segments a_minSegments.
    /// </summary>
    static WheelOfFortune CreateWheel(int a_minSegments)
    {
        WheelSpinLayout layout = AdventureScene.Prefab<WheelSpinLayout>("WheelSpinLayout");
        GameObject wheelObject = SceneLoader.Root("WheelSpinContainer");
        SceneLoader.Add<UISelectableGroup>(wheelObject);
        CardContainer container = SceneLoader.Add<CardContainer>(wheelObject);
        SceneLoader.Set(container, "m_layoutPrefab", layout);
        WheelOfFortune wheel = SceneLoader.Add<WheelOfFortune>(wheelObject);
        SceneLoader.Set(wheel, "m_config", new WheelOfFortuneConfig { MinSegments = a_minSegments });
        SceneLoader.Load();
        return wheel;
    }

    static WheelOfFortune.SegmentData Segment(string a_id, params Card[] a_cards)
    {
        WheelOfFortune.SegmentData segment = new WheelOfFortune.SegmentData { Id = a_id };
        segment.BBCards.value = a_cards.Select(c => new CardLink(c)).ToList();
        return segment;
    }

    [Fact]
    public void WheelDealsTheListsCardsRoundRobinOrListByListCycledToItsFewestSegments()
    {
        TestEngine.Fresh();
        AdventureScene.CardManagers();
        CardContainer hand = AdventureScene.Container("Hand");
        Card gold = Card.Create(AdventureScene.CardPrefab<FortuneCard>("gold"), hand, true);
        Card food = Card.Create(AdventureScene.CardPrefab<FortuneCard>("food"), hand, true);
        Card sword = Card.Create(AdventureScene.CardPrefab<FortuneCard>("sword"), hand, true);
        WheelOfFortune wheel = CreateWheel(5);
        WheelOfFortune.WheelData data = new WheelOfFortune.WheelData();
        data.Segments.Add(Segment("gain", gold, food));
        data.Segments.Add(Segment("loot", sword));

        wheel.DrawCards(data, new BBParameter<WheelSpinTask.SHUFFLE_TYPE>(WheelSpinTask.SHUFFLE_TYPE.ListByList));
        Assert.Equal(new[] { "gain", "gain", "loot", "gain", "gain" }, wheel.Segments.Select(s => s.Id).ToArray());
        Assert.Equal(new[] { "gold", "food", "sword", "gold", "food" }, wheel.Segments.Select(s => s.card.CardData.Id).ToArray());

        wheel.DrawCards(data, new BBParameter<WheelSpinTask.SHUFFLE_TYPE>(WheelSpinTask.SHUFFLE_TYPE.RoundRobin));
        Assert.Equal(new[] { "gold", "sword", "food", "gold", "sword" }, wheel.Segments.Select(s => s.card.CardData.Id).ToArray());
        Assert.Equal(new[] { gold, sword, food }, wheel.Segments.Take(3).Select(s => s.card).ToArray());
        Assert.Equal(wheel.Segments.Skip(3).Select(s => s.card).ToList(), wheel.DuplicatedCards);
        Assert.DoesNotContain(gold, wheel.DuplicatedCards);

        bool spread = false;
        wheel.StartCoroutine(wheel.SpreadCards(() => spread = true));
        EngineLoop.RunFrames(120);
        Assert.True(spread);
        Assert.Equal(wheel.Segments.Select(s => s.card).ToList(), wheel.SpinContainer.Cards);
    }

    [Fact]
    public void SpunWheelStopsOnTheSegmentUnderThePointerAndANudgeMovesOneOn()
    {
        TestEngine.Fresh();
        AdventureScene.CardManagers();
        CardContainer hand = AdventureScene.Container("Hand");
        List<Card> cards = new List<Card>();
        for (int i = 0; i < 6; i++)
        {
            cards.Add(Card.Create(AdventureScene.CardPrefab<FortuneCard>("fortune" + i), hand, true));
        }
        WheelOfFortune wheel = CreateWheel(6);
        WheelOfFortune.WheelData data = new WheelOfFortune.WheelData();
        data.Segments.Add(Segment("all", cards.ToArray()));
        wheel.DrawCards(data, new BBParameter<WheelSpinTask.SHUFFLE_TYPE>(WheelSpinTask.SHUFFLE_TYPE.RoundRobin));
        wheel.StartCoroutine(wheel.SpreadCards(null));
        EngineLoop.RunFrames(120);

        List<WheelOfFortune.CardSegment> results = new List<WheelOfFortune.CardSegment>();
        wheel.OnSpinComplete += results.Add;
        bool fullSpeed = false;
        wheel.OnSpinFullSpeed += () => fullSpeed = true;
        wheel.StartSpin(0.8f);
        EngineLoop.RunFrames(20);
        Assert.False(fullSpeed);
        EngineLoop.RunFrames(50);
        Assert.True(fullSpeed);
        Assert.Empty(results);

        wheel.StopSpin(1f, 0.5f);
        EngineLoop.RunFrames(150);
        Assert.Single(results);
        AssertUnderPointer(wheel, results[0]);

        // As WheelSpinTask.Nudge steps to the next segment.
        int next = (wheel.GetCurrentIndex() + 1) % wheel.Segments.Count;
        wheel.GoToSegment(next);
        EngineLoop.RunFrames(60);
        Assert.Equal(2, results.Count);
        Assert.Same(wheel.Segments[next], results[1]);
        AssertUnderPointer(wheel, results[1]);
    }

    /// <summary>
    /// The segment's card stands at the top of the wheel, and it is the one the wheel reports.
    /// </summary>
    static void AssertUnderPointer(WheelOfFortune a_wheel, WheelOfFortune.CardSegment a_segment)
    {
        Assert.Same(a_wheel.Segments[a_wheel.GetCurrentIndex()], a_segment);
        Vector3 offset = a_segment.card.transform.position - a_wheel.transform.position;
        Assert.Equal(0f, offset.x, 3);
        Assert.True(offset.y > 0.1f);
    }
}
