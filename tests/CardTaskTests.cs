/*
 * These tests start card tasks through ExecuteAction and record each outcome the task reports
 * through its callback in a list. Some tests build a bare fixture of prefabs, containers and
 * default decks and then advance frames by hand. Others restore a saved run and continue from the
 * start screen to the card table's map, then drive the real choice and zoom screens with key
 * presses. The assertions check where cards end up, what the tasks wrote to the blackboard,
 * whether the callback has fired yet and with what value, and that no errors were logged.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The first-commit card tasks that move cards, started by ExecuteAction as an encounter's node
/// starts them: on a card agent, with a blackboard and a callback; a task that moves a card ends
/// when the card arrives, which the frame loop moves.
/// </summary>
public class CardTaskTests
{
    /// <summary>
    /// Each call makes a new GameObject with its own Blackboard, so variables set in one test
    /// cannot reach another.
    /// </summary>
    private static Blackboard Board()
    {
        return new GameObject("Board").AddComponent<Blackboard>();
    }

    /// <summary>
    /// Reads back a value a task wrote, by name and type; the cast expects a Variable&lt;T&gt;
    /// under that name, which the tests create with SetValue before running the task.
    /// </summary>
    private static T Value<T>(Blackboard a_board, string a_name)
    {
        return ((Variable<T>)a_board.GetVariable(a_name, typeof(T))).value;
    }

    /// <summary>Starts the task; a_result gets its outcome when it ends.</summary>
    private static void Run(ActionTask a_task, object a_agent, IBlackboard a_board, List<bool> a_result)
    {
        // The callback appends rather than overwrites, so a list holding a single true shows the
        // task ended once with success, and an empty list shows it has not ended yet.
        a_task.ExecuteAction(Agent.Make(a_agent), a_board, null, r => a_result.Add(r));
    }

    /// <summary>A player with a saved run of the challenge "first".</summary>
    private static void SavedRun()
    {
        // The profile is filled in before Collection reads it, so the collection and the saved run
        // both see challenge "first" with one attempt.
        Fentera.Data.ProfileData profile = new Fentera.Data.ProfileData();
        profile.ChallengeData.Add(new Fentera.Data.ChallengeData { Id = "first", TimesAttempted = 1 });
        CardTableScene.SavedRun(profile);
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        CardTableScene.ChallengeSet(CardTableScene.ChallengeCardPrefab("first"));
    }

    /// <summary>The saved run taken up from the start screen, on the map of the card table.</summary>
    private static void ContinueToTheMap()
    {
        // RunUntil advances the scene until OnTheMap holds, with 30 passed as its limit; the saved
        // run must exist before Boot so that "Continue" can be chosen.
        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        CardTableScene.RunUntil(CardTableScene.OnTheMap, 30f);
    }

    [Fact]
    public void AddCardToContainerSendsTheCardToTheDefaultDeckOfItsKindAndEndsWhenItArrives()
    {
        CardFixture.Setup();
        // Making the prefab a Curse is what points the default deck lookup at the container
        // registered under m_curseDeck below.
        ModifierCard prefab = CardFixture.Prefab<ModifierCard>("curse", c => TestEngine.Set(c, "m_type", ModifierCard.ModifierType.Curse));
        CardContainer curseDeck = CardFixture.Container("CurseDeck", Vector3.zero);
        CardFixture.Decks("m_curseDeck", curseDeck);
        CardContainer display = CardFixture.Container("Display", Vector3.one);
        Card card = Card.Create(prefab, display);
        AddCardToContainerTask task = new AddCardToContainerTask();
        // With m_useDefault set to true, the task needs no m_container parameter; the card's own
        // kind picks the deck.
        task.m_useDefault = new BBParameter<bool> { value = true };
        List<bool> result = new List<bool>();

        Run(task, card, Board(), result);

        // The card is already listed in the deck while the callback has not yet fired: membership
        // changes at once, but the task only ends when the card arrives.
        Assert.Equal(new List<Card> { card }, curseDeck.Cards);
        Assert.Empty(result);
        // Advancing by Card.DefaultDealDuration is enough for the card's move to finish and for
        // the task to report true.
        CardFixture.Run(Card.DefaultDealDuration);
        Assert.Equal(new List<bool> { true }, result);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void AddCardToADiscardPileDiscardsTheCardDroppingItsDiscardOnlyRarity()
    {
        CardFixture.Setup();
        ModifierCard prefab = CardFixture.Prefab<ModifierCard>("blessing");
        CardContainer discard = CardFixture.Container("BlessingDiscard", Vector3.zero);
        CardFixture.Decks("m_blessingDiscardDeck", discard);
        CardContainer display = CardFixture.Container("Display", Vector3.one);
        Card card = Card.Create(prefab, display);
        // The card starts at Platinum, and the assertion further down expects Common once the card
        // lands in a discard pile.
        Card.OverrideRarity(card, CardRarity.Platinum, true);
        Blackboard board = Board();
        board.SetValue("pile", discard);
        AddCardToContainerTask task = new AddCardToContainerTask();
        // An unset BBParameter<bool> reads as false, so the container comes from the blackboard
        // variable named "pile".
        task.m_useDefault = new BBParameter<bool>();
        task.m_container = new BBParameter<CardContainer> { name = "pile" };
        List<bool> result = new List<bool>();

        Run(task, card, board, result);
        CardFixture.Run(Card.DefaultDealDuration);

        Assert.Equal(new List<Card> { card }, discard.Cards);
        Assert.Equal(CardRarity.Common, card.Rarity);
        Assert.Equal(new List<bool> { true }, result);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DiscardSendsTheCardToTheDiscardPileOfItsKind()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer generic = CardFixture.Container("GenericDiscard", Vector3.zero);
        CardContainer blessings = CardFixture.Container("BlessingDiscard", Vector3.zero);
        // Two discard piles are registered so that the test can show routing by kind: the
        // UtilityCard must land in the generic pile while the blessing pile stays empty.
        CardFixture.Decks("m_genericDiscardDeck", generic, "m_blessingDiscardDeck", blessings);
        CardContainer hand = CardFixture.Container("Hand", Vector3.one);
        Card card = Card.Create(prefab, hand);
        List<bool> result = new List<bool>();

        Run(new DiscardTask(), card, Board(), result);
        CardFixture.Run(Card.DefaultDealDuration);

        Assert.Equal(new List<Card> { card }, generic.Cards);
        Assert.Empty(blessings.Cards);
        Assert.Equal(new List<bool> { true }, result);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DrawTakesTheHighestPriorityMatchingCardsFromTheTopOfTheDeckAndStoresThem()
    {
        CardFixture.Setup();
        CardFixture.Player(10f);
        CardFixture.Profile();
        // Only "rare" gets a seen priority of 5; "plain" keeps the prefab default.
        ModifierCard rare = CardFixture.Prefab<ModifierCard>("rare", c => TestEngine.Set(c, "m_seenPriority", 5));
        ModifierCard plain = CardFixture.Prefab<ModifierCard>("plain");
        CardContainer deck = CardFixture.Container("BlessingDeck", Vector3.zero);
        CardContainer discard = CardFixture.Container("BlessingDiscard", Vector3.zero);
        CardFixture.Decks("m_blessingDeck", deck, "m_blessingDiscardDeck", discard);
        // Cards are created bottom to top: rare, default, under, then top. That makes "top" the
        // top card and "under" the one below it.
        Card rareCard = Card.Create(rare, deck);
        Card defaultCard = Card.Create(plain, deck);
        // A card flagged Default is passed over, so only three of the four deck cards are
        // candidates for the three draws.
        defaultCard.CardData.Default = true;
        Card under = Card.Create(plain, deck);
        Card top = Card.Create(plain, deck);
        // This rare copy lies in the discard pile, which stays out of the search because
        // m_includeDiscard reads false.
        Card discarded = Card.Create(rare, discard);
        Blackboard board = Board();
        board.SetValue("drawn", new List<CardLink>());
        board.SetValue("last", new CardLink());
        DrawCardGenericTask task = new DrawCardGenericTask();
        task.m_cardType = CardType.Blessing;
        task.m_num = 3;
        task.m_useFallbacks = false;
        task.m_includeDiscard = new BBParameter<bool>();
        task.m_includeFallback = new BBParameter<bool>();
        task.m_bbCards = new BBParameter<List<CardLink>> { name = "drawn" };
        task.m_bbCard = new BBParameter<CardLink> { name = "last" };
        List<bool> result = new List<bool>();

        Run(task, Agent.Null, board, result);

        List<CardLink> drawn = Value<List<CardLink>>(board, "drawn");
        // Worked order: rare is taken first for its priority 5, then the plain cards from the top
        // down (top, then under), and the default card is skipped.
        Assert.Equal(new List<Card> { rareCard, top, under }, drawn.ConvertAll(l => l.Resolve()));
        // "last" holds the final card of the three drawn.
        Assert.Same(under, Value<CardLink>(board, "last").Resolve());
        Assert.Equal(new List<bool> { true }, result);
        // The deck still holds all four cards: the draw only stores links to the drawn cards and
        // does not move them.
        Assert.Equal(4, deck.Cards.Count);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DrawingAPrefabTheDeckLacksBuildsOneOnDemandInTheDeck()
    {
        CardFixture.Setup();
        CardFixture.Player(10f);
        CardFixture.Profile();
        ModifierCard blessing = CardFixture.Prefab<ModifierCard>("blessing");
        CardContainer deck = CardFixture.Container("BlessingDeck", Vector3.zero);
        CardContainer discard = CardFixture.Container("BlessingDiscard", Vector3.zero);
        CardFixture.Decks("m_blessingDeck", deck, "m_blessingDiscardDeck", discard);
        Blackboard board = Board();
        board.SetValue("last", new CardLink());
        DrawCardGenericTask task = new DrawCardGenericTask();
        task.m_conditionType = DrawCardGenericTask.CONDITION_TYPE.Prefab;
        // The deck starts empty, so the draw has no existing instance of this prefab to take.
        task.m_cardPrefabs = new CardLink[] { new CardLink(blessing) };
        task.m_useFallbacks = false;
        task.m_includeDiscard = new BBParameter<bool>();
        task.m_includeFallback = new BBParameter<bool>();
        // An unnamed list parameter is not bound to any blackboard variable, so only "last"
        // receives the result.
        task.m_bbCards = new BBParameter<List<CardLink>>();
        task.m_bbCard = new BBParameter<CardLink> { name = "last" };
        List<bool> result = new List<bool>();

        Run(task, Agent.Null, board, result);

        Card drawn = Value<CardLink>(board, "last").Resolve();
        Assert.NotNull(drawn);
        // The card drawn is a new instance placed in the deck, not the prefab itself, and it is
        // marked InstantiatedOnDemand.
        Assert.NotSame(blessing, drawn);
        Assert.Equal("blessing", drawn.CardData.Id);
        Assert.True(drawn.CardData.InstantiatedOnDemand);
        Assert.Equal(new List<Card> { drawn }, deck.Cards);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void RemovingMoreMonsterCardsByChoiceThanTheTableHoldsEndsOnceEveryOfferedCardIsTaken()
    {
        SavedRun();
        // A wolf: its spawner brings a creature of the Norse.
        CreatureRefLink norse = new CreatureRefLink();
        norse.Set(CardTableScene.Content("creaturerefs", AdventureScene.Prefab<CreatureRef>("norse", c =>
        {
            TestEngine.Set(c, "m_assetId", "norse");
            TestEngine.Set(c, "m_assetGuid", "guid-norse");
            TestEngine.Set(c, "m_creatureType", CreatureType.Norse);
        })));
        AIRefLink wolfRef = new AIRefLink();
        wolfRef.Set(CardTableScene.Content("airefs", AdventureScene.Prefab<AIRef>("wolf_ref", r =>
        {
            TestEngine.Set(r, "m_assetId", "wolf_ref");
            TestEngine.Set(r, "m_assetGuid", "guid-wolf_ref");
            TestEngine.Set(r, "m_creatureRefLink", norse);
        })));
        AISpawner.Template template = new AISpawner.Template();
        TestEngine.Set(template, "m_refLink", wolfRef);
        AISpawner spawner = AdventureScene.Prefab<AISpawnerSimple>("wolf spawner", sp => TestEngine.Set(sp, "m_templates", new[] { template }));
        MonsterCard prefab = CardTableScene.CardPrefab<MonsterCard>("wolf", c => TestEngine.Set(c, "m_aiSpawner", spawner));
        // The wolf's spawner chain and its content are all registered before the scene boots from
        // the saved run.
        ContinueToTheMap();
        // One wolf on the table, and the task asks the player to discard two monsters.
        Card wolf = Card.Create(prefab, DeckManager.Instance.EnemyContainer);
        RemoveMonsterCardTask task = new RemoveMonsterCardTask();
        // Two removals are asked for while only one monster sits in the enemy container.
        task.m_num = new BBParameter<int>(2);
        List<bool> result = new List<bool>();

        Run(task, Agent.Null, Board(), result);
        CardContainer offered = UI3D.Instance.CardChoice.Container;
        // The choice is made only once the offer container's group is selected and the wolf's
        // selectable is valid, because a key press sent earlier would not reach the wolf.
        CardTableScene.RunUntil(() => RunScene.SelectedGroup == offered.SelectableGroup && wolf.Selectable.IsValid);
        // The player takes the one wolf offered (the first key shows the hover on it).
        RunScene.Choose(wolf.Selectable, InControl.Key.D);

        Assert.Equal(new List<bool> { true }, result);
        // The task reports true once the only offered card is taken, even though it asked for two,
        // and the wolf ends up in the monster discard deck.
        Assert.Same(DeckManager.Instance.MonsterDiscardDeck, wolf.Container);
        CardTableScene.AssertNoErrors();
    }

    [Fact]
    public void AddToDeckRunAgainZoomsItsCardAgainAndAddsItOnConfirm()
    {
        SavedRun();
        ModifierCard blessing = CardTableScene.CardPrefab<ModifierCard>("blessing");
        ContinueToTheMap();
        // The same task object is reused on every pass, so the second run must behave like the
        // first.
        AddToDeckTask task = new AddToDeckTask { m_cardPrefabs = new[] { new CardLink(blessing) } };
        CardContainer deck = DeckManager.Instance.GetDefaultContainer(blessing.CardType);
        CardZoom zoom = UI3D.Instance.CardZoom;

        // The same node entered twice (a looping tree): each time the card is zoomed, and the
        // player's confirm adds it.
        for (int times = 1; times <= 2; times++)
        {
            List<bool> result = new List<bool>();
            Run(task, Agent.Null, Board(), result);
            Card zoomed = null;
            // The predicate stores the zoomed blessing in zoomed as it searches, then waits until
            // the zoom group is selected and that card can be chosen.
            CardTableScene.RunUntil(() => (zoomed = zoom.Container.Cards.Find(c => c.CardData.Id == "blessing")) != null && RunScene.SelectedGroup == zoom.Container.SelectableGroup && zoomed.Selectable.IsValid);
            RunScene.Choose(zoomed.Selectable, InControl.Key.D);
            Assert.Equal(new List<bool> { true }, result);
            // The count of blessings in the deck goes 1, then 2, so each confirm adds a further
            // blessing rather than moving one already there.
            Assert.Equal(times, deck.Cards.FindAll(c => c.CardData.Id == "blessing").Count);
        }
        CardTableScene.AssertNoErrors();
    }
}
