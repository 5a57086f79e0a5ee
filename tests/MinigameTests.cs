using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The minigames' props as their tasks drive them: the dice roller under DiceRollTask's turns, the
/// wheel of fortune as WheelSpinTask deals, spins, stops and nudges it.
/// </summary>
public class MinigameTests
{
    static DiceRoller CreateDiceRoller()
    {
        Die diePrefab = AdventureScene.Prefab<Die>("Die", d => d.gameObject.AddComponent<UISelectable>());
        GameObject rollerObject = SceneLoader.Root("DiceGame");
        SceneLoader.Add<UISelectableGroup>(rollerObject);
        DiceRoller roller = SceneLoader.Add<DiceRoller>(rollerObject);
        SceneLoader.Set(roller, "m_diePrefab", diePrefab);
        SceneLoader.Set(roller, "m_gatherPoint", SceneLoader.Child(rollerObject, "Gather").transform);
        SceneLoader.Set(roller, "m_rollArea", SceneLoader.Child(rollerObject, "RollArea").transform);
        SceneLoader.Set(roller, "m_alignPoint", SceneLoader.Child(rollerObject, "Align").transform);
        SceneLoader.Load();
        return roller;
    }

    /// <summary>
    /// One turn of the running dice task: the roller gathers, is ready, throws the dice in use and
    /// reports the total once they settle.
    /// </summary>
    static int Roll(DiceRollTask a_task)
    {
        int rolls = 0;
        int? total = null;
        a_task.Roll(() => rolls++, result => total = result);
        EngineLoop.RunFrames(200);
        Assert.Equal(1, rolls);
        Assert.True(total.HasValue);
        return total.Value;
    }

    [Fact]
    public void DiceTaskTurnTotalsTheUpwardFacesOfTheThrownDice()
    {
        TestEngine.Fresh();
        DiceRoller roller = CreateDiceRoller();
        roller.Init(3);
        DiceRollTask task = new DiceRollTask();
        TestEngine.Set(task, "m_roller", roller);

        HashSet<int> faces = new HashSet<int>();
        for (int i = 0; i < 10; i++)
        {
            int total = Roll(task);
            Assert.Equal(roller.ActiveDice.Sum(d => d.GetSideValue(Vector3.up)), total);
            Assert.InRange(total, 3, 18);
            foreach (Die die in roller.ActiveDice)
            {
                faces.Add(die.GetSideValue(Vector3.up));
            }
        }
        Assert.Equal(3, roller.ActiveDice.Count);
        Assert.True(faces.Count >= 4);
    }

    [Fact]
    public void RerollThrowsOnlyTheMarkedDiceAndTotalsThemWithTheKeptOnes()
    {
        TestEngine.Fresh();
        DiceRoller roller = CreateDiceRoller();
        roller.Init(3);
        DiceRollTask task = new DiceRollTask();
        TestEngine.Set(task, "m_roller", roller);
        Roll(task);

        // As DiceRollTask.CheckReroll and SelectRerollDice do: no die in use, the player marks.
        foreach (Die die in roller.ActiveDice)
        {
            die.Use = false;
        }
        Die marked = roller.ActiveDice[1];
        marked.GetComponent<UISelectable>().Select();
        Assert.False(marked.Marked);
        roller.SetMarking();
        int markingsUpdated = 0;
        roller.OnMarkingsUpdated += r => markingsUpdated++;
        marked.GetComponent<UISelectable>().Select();
        Assert.True(marked.Marked);
        Assert.Equal(1, markingsUpdated);

        Quaternion[] before = roller.ActiveDice.Select(d => d.transform.rotation).ToArray();
        int markedTurned = 0;
        for (int attempt = 0; attempt < 20; attempt++)
        {
            // As BeginReroll does: the marked dice are the ones thrown.
            foreach (Die die in roller.ActiveDice)
            {
                die.Use = die.Marked;
            }
            int total = Roll(task);
            Assert.Equal(roller.ActiveDice.Sum(d => d.GetSideValue(Vector3.up)), total);
            Assert.Equal(before[0], roller.ActiveDice[0].transform.rotation);
            Assert.Equal(before[2], roller.ActiveDice[2].transform.rotation);
            markedTurned += marked.transform.rotation == before[1] ? 0 : 1;
        }
        Assert.True(markedTurned > 10);
    }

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

    /// <summary>
    /// The pendulum prop of the chance table: its arm and beam swing on the pivot, the zone
    /// groups are made under the zone holder from 5-zone arcs of radius 1 below the pivot, and the
    /// beam's rays start on the arm at that radius. The running challenge's dungeon and every
    /// difficulty give a sweep of one second.
    /// </summary>
    static Pendulum CreatePendulum()
    {
        Dungeon dungeon = AdventureScene.Create<Dungeon>("Dungeon");
        AdventureScene.Create<Challenge>("Challenge", c => TestEngine.Set(c, "m_dungeon", dungeon));
        PendulumSwingDifficulty difficulty = AdventureScene.Prefab<PendulumSwingDifficulty>("Easy", d =>
        {
            TestEngine.Set(d, "m_id", "easy");
            TestEngine.Set(d, "m_time", 1f);
        });
        AssetManager.Instance.PendulumSwingDifficulties.Add(difficulty);

        PendulumArc arcPrefab = AdventureScene.Prefab<PendulumArc>("Arc5", arc =>
        {
            BoxCollider box = arc.gameObject.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, -1f, 0f);
            box.size = new Vector3(0.24f, 0.3f, 0.1f);
            GameObject highlight = new GameObject("Highlight");
            highlight.transform.SetParent(arc.transform, false);
            TestEngine.Set(arc, "m_highlight", highlight);
        });
        PendulumZoneGroup groupPrefab = AdventureScene.Prefab<PendulumZoneGroup>("ZoneGroup");

        GameObject root = SceneLoader.Root("Pendulum");
        SceneLoader.Add<Model>(root, "Model");
        Pendulum pendulum = SceneLoader.Add<Pendulum>(root);
        GameObject pivot = SceneLoader.Child(root, "Pivot");
        SceneLoader.Set(pendulum, "m_effectSet", SceneLoader.Add<EffectSet>(root, "EffectSet"));
        SceneLoader.Set(pendulum, "m_pivot", pivot.transform);
        SceneLoader.Set(pendulum, "m_rayPivot", SceneLoader.Child(pivot, "RayPivot").transform);
        SceneLoader.Set(pendulum, "m_rayOriginOffset", new Vector3(0f, -1f, 1f));
        SceneLoader.Set(pendulum, "m_raycastSpacing", 0.1f);
        SceneLoader.Set(pendulum, "m_zoneHolder", SceneLoader.Child(root, "Zones").transform);
        SceneLoader.Set(pendulum, "m_zoneGroupPrefab", groupPrefab);
        SceneLoader.Set(pendulum, "m_pieces", new[] { new Pendulum.PendulumPieces { m_arc5 = arcPrefab } });
        SceneLoader.Set(pendulum, "m_results", new Pendulum.PendulumResults
        {
            m_failure = SceneLoader.Child(root, "Failure"),
            m_hugeFailure = SceneLoader.Child(root, "HugeFailure"),
            m_success = SceneLoader.Child(root, "Success"),
            m_hugeSuccess = SceneLoader.Child(root, "HugeSuccess"),
        });
        MeshRenderer arm = SceneLoader.Add<MeshRenderer>(pivot, "Arm");
        arm.sharedMaterial = new Material((Shader)null);
        SceneLoader.Set(pendulum, "m_pendulumArm", new Pendulum.PendulumArm
        {
            Mesh = arm,
            SpotLight = SceneLoader.Add<Light>(pivot, "SpotLight"),
            PointLight = SceneLoader.Add<Light>(pivot, "PointLight"),
            BeamTransform = SceneLoader.Child(pivot, "Beam").transform,
            BeamScales = new[] { 1f },
            BeamScale = 1f,
            WideBeamScale = 1f,
        });
        foreach (string field in new[] { "m_veryEasyDifficultyLink", "m_easyDifficultyLink", "m_mediumDifficultyLink", "m_hardDifficultyLink", "m_veryHardDifficultyLink", "m_superHardDifficultyLink" })
        {
            PendulumSwingDifficultyLink link = new PendulumSwingDifficultyLink();
            link.Set(difficulty);
            SceneLoader.Set(pendulum, field, link);
        }
        SceneLoader.Load();
        return pendulum;
    }

    [Fact]
    public void PendulumEvaluatesTheBestZoneUnderItsBeamWhereItStops()
    {
        TestEngine.Fresh();
        AdventureScene.CardManagers();
        Pendulum pendulum = CreatePendulum();
        PendulumZoneGroup.Data zones = new PendulumZoneGroup.Data();
        foreach (ChanceType type in new[] { ChanceType.HugeFailure, ChanceType.Success, ChanceType.HugeSuccess, ChanceType.Success, ChanceType.Failure })
        {
            zones.Zones.Add(new BBParameter<ChanceType>(type));
        }
        Pendulum.Data data = new Pendulum.Data();
        data.ZoneGroupData.Add(zones);
        List<string> effects = new List<string>();

        // As PendulumTask sets it up and swings it once it is ready.
        bool ready = false;
        pendulum.OnReady += () => ready = true;
        pendulum.Init(effects.Add, data);
        EngineLoop.RunFrames(90);
        Assert.True(ready);
        Assert.Equal(ChanceType.HugeSuccess, pendulum.GetBestChanceType());
        pendulum.Swing();
        EngineLoop.RunFrames(1);
        pendulum.Stop();
        Assert.Equal(ChanceType.HugeFailure, pendulum.Evaluate());

        // Half a sweep on, the beam hangs straight down across the three middle zones.
        pendulum.Swing();
        EngineLoop.RunFrames(29);
        pendulum.Stop();
        Assert.Equal(ChanceType.HugeSuccess, pendulum.Evaluate());
        PendulumArc[] arcs = pendulum.GetComponentsInChildren<PendulumArc>();
        Assert.Equal(5, arcs.Length);
        Assert.Equal(new[] { false, false, true, false, false }, arcs.Select(a => a.transform.GetChild(0).gameObject.activeSelf).ToArray());
    }
}
