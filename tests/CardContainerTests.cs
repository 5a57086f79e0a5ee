using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Containers holding, dealing, shuffling, refilling and showing their cards, as the table runs them.
/// </summary>
public class CardContainerTests
{
    [Fact]
    public void DealtCardLeavesAGapThatClosesAndArrivesAtItsPlaceInTheNewContainer()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        CardContainer hand = CardFixture.Container("Hand", new Vector3(10f, 0f, 0f));
        List<Card> cards = CardFixture.Create(prefab, deck, 3);
        // A frame lets the three cards take their places in the deck layout before the deal.
        EngineLoop.RunFrame();
        List<Card> removed = new List<Card>();
        List<Card> arrived = new List<Card>();
        deck.CardRemovedEvent += c => removed.Add(c);
        hand.CardArrivedEvent += c => arrived.Add(c);
        CardContainer callbackContainer = null;

        // The lists change at once; arrival waits for the flight.
        Card.Deal(cards[1], hand, (c, cc) => callbackContainer = cc);

        Assert.Equal(new List<Card> { cards[0], cards[2] }, deck.Cards);
        Assert.Equal(new List<Card> { cards[1] }, hand.Cards);
        Assert.Same(hand, cards[1].Container);
        Assert.Equal(new List<Card> { cards[1] }, removed);
        Assert.Empty(arrived);
        Assert.True(hand.IsTransitioning());

        CardFixture.Run(Card.DefaultDealDuration);

        Assert.Equal(new List<Card> { cards[1] }, arrived);
        Assert.Same(hand, callbackContainer);
        Assert.False(hand.IsTransitioning());
        Assert.Equal(new Vector3(10f, 0f, 0f), cards[1].transform.position);
        // The card after the gap closes up to local x 1, one unit per index.
        Assert.Equal(new Vector3(1f, 0f, 0f), cards[2].transform.localPosition);
        // The deck remembers the index the dealt card left.
        Assert.Equal(1, deck.LastRemovedIndex);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DealtCardFliesAlongTheFlightPathItsDealNames()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        CardContainer hand = CardFixture.Container("Hand", new Vector3(10f, 0f, 0f));
        Card card = CardFixture.Create(prefab, deck, 1)[0];
        EngineLoop.RunFrame();
        FlightPath arc = new GameObject("Arc").AddComponent<FlightPath>();
        // The height curve peaks at 3 halfway through the flight.
        TestEngine.Set(arc, "m_height", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 3f), new Keyframe(1f, 0f)));

        Card.Deal(new Card.DealData { Card = card, ToContainer = hand, Duration = 1f, FlightPath = arc });
        CardFixture.Run(0.5f);

        // Halfway through the one-second deal the card is near the curve's peak.
        Assert.True(card.transform.position.y > 2f);
        // 1.1 s in all, past the one-second duration, so the card has landed.
        CardFixture.Run(0.6f);
        Assert.Equal(new Vector3(10f, 0f, 0f), card.transform.position);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void CardSentBackWithInsertReturnsToTheIndexItLeft()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        CardContainer hand = CardFixture.Container("Hand", Vector3.one);
        List<Card> cards = CardFixture.Create(prefab, deck, 3);
        Card.Deal(cards[1], hand);

        // With insert, the card goes back to index 1 and its history is cleared.
        cards[1].Back(true);

        Assert.Equal(cards, deck.Cards);
        Assert.Empty(hand.Cards);
        Assert.Empty(cards[1].History);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void ShuffleSpreadsEvenlyDistributedCardsOnePerSliceOfTheDeck()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        List<Card> cards = CardFixture.Create(prefab, deck, 8);
        cards[6].gameObject.AddComponent<CardSortMethodEvenlyDistribute>().Set("boss", false);
        cards[7].gameObject.AddComponent<CardSortMethodEvenlyDistribute>().Set("boss", false);

        deck.Sort();

        Assert.Equal(8, deck.Cards.Count);
        Assert.True(new HashSet<Card>(cards).SetEquals(deck.Cards));
        // Two cards in a deck of 8: one in the middle of each half.
        Assert.True(deck.Cards[2].GetComponent<CardSortMethodEvenlyDistribute>() != null);
        Assert.True(deck.Cards[6].GetComponent<CardSortMethodEvenlyDistribute>() != null);
        for (int i = 0; i < deck.Cards.Count; i++)
        {
            // Sorting lays the cards out again, one unit per index.
            Assert.Equal(new Vector3(i, 0f, 0f), deck.Cards[i].transform.localPosition);
        }
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void ShuffleWithAFlatDisplacementCurveKeepsTheDeckInOrder()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        List<Card> cards = CardFixture.Create(prefab, deck, 6);
        // A flat curve displaces no card, so the sort keeps the order.
        deck.DisplacementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));

        deck.Sort();

        Assert.Equal(cards, deck.Cards);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DeckWithAutoRefillTakesBackItsDiscardPileWhenTheLastCardLeaves()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer discard = CardFixture.Container("Discard", Vector3.zero);
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero, a_fields: c =>
        {
            TestEngine.Set(c, "m_refillContainer", discard);
            TestEngine.Set(c, "m_autoRefill", true);
        });
        CardContainer hand = CardFixture.Container("Hand", Vector3.zero);
        Card last = Card.Create(prefab, deck);
        List<Card> discarded = CardFixture.Create(prefab, discard, 2);

        // Dealing the last card empties the deck, and the discard pile moves into it.
        Card.Deal(last, hand);

        Assert.Empty(discard.Cards);
        Assert.True(new HashSet<Card>(discarded).SetEquals(deck.Cards));

        // With auto refill off, an empty deck stays empty.
        deck.AutoRefill = false;
        Card.Deal(deck.Cards[0], discard);
        Card.Deal(deck.Cards[0], discard);
        Assert.Empty(deck.Cards);
        Assert.Equal(2, discard.Cards.Count);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void HiddenContainerFreesItsFramesAndShowingRebuildsOnlyTheCardsItsLayoutShows()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero, a_visibleCount: 1);
        List<Card> cards = CardFixture.Create(prefab, deck, 3);
        List<bool> disabled = new List<bool>();
        deck.OnDisableCardsEvent += d => disabled.Add(d);
        Assert.Null(cards[0].CardTemplate);
        // With a visible count of 1, only the top card, the last created, has a template.
        Assert.NotNull(cards[2].CardTemplate);

        deck.Hide();
        Assert.Null(cards[2].CardTemplate);
        Card.Create(prefab, deck);
        // A card created while the container is hidden gets no template.
        Assert.Null(deck.TopCard.CardTemplate);

        deck.Show();
        Assert.NotNull(deck.TopCard.CardTemplate);
        // After showing, only the new top card is rebuilt; the card below loses its template.
        Assert.Null(cards[2].CardTemplate);
        // The event gives true on hide and false on show.
        Assert.Equal(new List<bool> { true, false }, disabled);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void SavedContainerLoadsTheSameCardsFromTheLibraryInOrder()
    {
        CardFixture.Setup();
        UtilityCard torch = CardFixture.Prefab<UtilityCard>("torch");
        UtilityCard rope = CardFixture.Prefab<UtilityCard>("rope");
        CardContainer hand = CardFixture.Container("Hand", Vector3.zero);
        Card.Create(rope, hand);
        Card.Create(torch, hand);
        List<Fentera.Data.CardData> saved = hand.Save();
        CardContainer loaded = CardFixture.Container("Loaded", Vector3.zero);
        Card.Create(torch, loaded);

        // The torch already in "loaded" is replaced: two cards result, not three.
        loaded.Load(saved);
        EngineLoop.RunFrame();

        Assert.Equal(2, loaded.Cards.Count);
        Assert.Equal("rope", loaded.Cards[0].CardData.Id);
        Assert.Equal(saved[1].InstanceId, loaded.Cards[1].CardData.InstanceId);
        Assert.IsType<UtilityCard>(loaded.Cards[1]);
        // The instance id is kept, but the card is a new object.
        Assert.NotSame(hand.Cards[1], loaded.Cards[1]);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DiscardAllDealsEachCardToItsOwnPileOneAfterAnotherThenCallsBack()
    {
        CardFixture.Setup();
        ModifierCard blessingPrefab = CardFixture.Prefab<ModifierCard>("blessing");
        ModifierCard cursePrefab = CardFixture.Prefab<ModifierCard>("curse", c => TestEngine.Set(c, "m_type", ModifierCard.ModifierType.Curse));
        CardContainer blessings = CardFixture.Container("BlessingDiscard", Vector3.zero);
        CardContainer curses = CardFixture.Container("CurseDiscard", Vector3.zero);
        CardFixture.Decks("m_blessingDiscardDeck", blessings, "m_curseDiscardDeck", curses);
        CardContainer hand = CardFixture.Container("Hand", Vector3.zero);
        Card blessing = Card.Create(blessingPrefab, hand);
        Card curse = Card.Create(cursePrefab, hand);
        bool done = false;

        CardBatchDeal batch = hand.DiscardAll(() => done = true);

        // The first card leaves at once and the second follows later.
        Assert.Equal(new List<Card> { blessing }, blessings.Cards);
        Assert.Equal(new List<Card> { curse }, hand.Cards);
        CardFixture.Run(0.1f);
        Assert.Equal(new List<Card> { curse }, curses.Cards);
        Assert.False(done);
        CardFixture.Run(Card.DefaultDealDuration);
        Assert.True(done);
        Assert.True(batch.Done);
        // A finished batch is removed from Card.BatchDeals.
        Assert.Empty(Card.BatchDeals);
        Assert.Empty(CardFixture.Errors);
    }
    [Fact]
    public void CardTakenAwayBeforeItArrivesEndsItsFirstDealWithoutArrivingThere()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        CardContainer hand = CardFixture.Container("Hand", new Vector3(5f, 0f, 0f));
        CardContainer discard = CardFixture.Container("Discard", new Vector3(-5f, 0f, 0f));
        Card card = Card.Create(prefab, deck);
        List<Card> arrivedInHand = new List<Card>();
        hand.CardArrivedEvent += c => arrivedInHand.Add(c);
        List<CardContainer> callbacks = new List<CardContainer>();

        Card.Deal(card, hand, (c, cc) => callbacks.Add(cc));
        CardFixture.Run(0.1f);
        Card.Deal(card, discard, (c, cc) => callbacks.Add(cc));
        CardFixture.Run(Card.DefaultDealDuration);

        // The first deal still calls back, with hand, even though the card never arrives there.
        Assert.Equal(new List<CardContainer> { hand, discard }, callbacks);
        Assert.Empty(arrivedInHand);
        Assert.False(hand.IsTransitioning());
        Assert.Equal(new Vector3(-5f, 0f, 0f), card.transform.position);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void BatchDealFitsItsCardsIntoItsMaximumTimeBackToFront()
    {
        CardFixture.Setup();
        UtilityCard prefab = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer deck = CardFixture.Container("Deck", Vector3.zero);
        CardContainer hand = CardFixture.Container("Hand", Vector3.one);
        List<Card> cards = CardFixture.Create(prefab, deck, 5);
        bool dealt = false;

        // Five cards 0.25 apart would take 1.5 s: the interval shrinks to 0.125.
        CardBatchDeal batch = Card.Deal(new CardBatchDeal.Data
        {
            Cards = new List<Card>(deck.Cards),
            ToContainer = hand,
            Interval = 0.25f,
            MaxTotalDuration = 1f,
            Direction = CardBatchDeal.Direction.BackToFront,
            QueueCallback = d => dealt = true
        });
        CardFixture.Run(0.3f);

        // At 0.3 s the deals started at 0, 0.125 and 0.25 s are in the hand, last card first.
        Assert.Equal(new List<Card> { cards[4], cards[3], cards[2] }, hand.Cards);
        CardFixture.Run(0.25f);
        // The last card starts at 0.5 s, so the queue callback has fired, but the batch is done
        // only when that flight ends.
        Assert.True(dealt);
        Assert.False(batch.Done);
        CardFixture.Run(0.5f);
        Assert.True(batch.Done);
        Assert.Equal(new List<Card> { cards[4], cards[3], cards[2], cards[1], cards[0] }, hand.Cards);
        Assert.Empty(CardFixture.Errors);
    }
}
