/*
 * Tests how piles of cards are scored as poker hands. Each test gets a fresh table GameObject
 * holding a HandEvaluator over five Pile components. Place builds named cards, puts them on a pile
 * and calls EvaluatePile, and Score also checks the single onPileHandChanged event collected in
 * raised. Engine is used through static calls, so the assembly attribute runs the tests one at a
 * time rather than letting them share it.
 */
using System.Collections.Generic;
using Com.SelteTro.Loaded8s.GameTable;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so the constructor and Dispose bracket every test
/// with a shutdown of the engine.
/// </summary>
public class HandEvaluatorTests : System.IDisposable
{
    readonly HandEvaluator evaluator;
    /// <summary>
    /// Each event is stored as a pair of pile index and hand type, in the order raised; Score and
    /// the improvement test compare against this list.
    /// </summary>
    readonly List<KeyValuePair<int, PokerHandType>> raised = new List<KeyValuePair<int, PokerHandType>>();

    public HandEvaluatorTests()
    {
        // Shuts the engine down before building, so the table starts from a shut-down engine.
        Engine.Shutdown();
        var table = new GameObject("Table");
        evaluator = table.AddComponent<HandEvaluator>();
        // Five piles, indices 0 to 4, each a child of the table; Place addresses them by index.
        evaluator.piles = new Pile[5];
        for (int i = 0; i < 5; i++)
        {
            var pile = new GameObject("Pile" + i, typeof(RectTransform));
            pile.transform.SetParent(table.transform);
            evaluator.piles[i] = pile.AddComponent<Pile>();
        }
        // The cards argument is ignored; only which pile changed and to what hand is recorded.
        evaluator.onPileHandChanged += (type, pile, cards) => raised.Add(new KeyValuePair<int, PokerHandType>(pile, type));
        // One step runs the new components through a frame before any test places cards.
        Engine.Step();
    }

    public void Dispose() { Engine.Shutdown(); }

    /// <summary>Places the cards on the pile, then scores it as the table does after a placement.</summary>
    bool Place(int pile, params string[] cards)
    {
        // Each name becomes the name of a new card GameObject, and the cards go on the pile in the
        // order given; an empty list places nothing and only re-evaluates.
        foreach (string name in cards)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // The object is inactive while Card and its flipper are added, so nothing on it runs
            // until the flipper field is set and the object is activated.
            go.SetActive(false);
            var card = go.AddComponent<Card>();
            card.flipper = go.AddComponent<FlippingUIElement>();
            go.SetActive(true);
            evaluator.piles[pile].PlaceCard(card);
        }
        return evaluator.EvaluatePile(pile);
    }

    /// <summary>
    /// The pile-0 event must be the only one in raised; since every test starts fresh, it is the
    /// one raised by this placement and must carry the same type as lastHand.
    /// </summary>
    PokerHandType Score(params string[] cards)
    {
        Assert.True(Place(0, cards));
        Assert.Equal(new KeyValuePair<int, PokerHandType>(0, evaluator.lastHand.type), Assert.Single(raised));
        return evaluator.lastHand.type;
    }

    /// <summary>
    /// Card orders are shuffled to show order does not matter; "3H AS 5S 2D 4C" scores a Straight,
    /// so the ace also counts low.
    /// </summary>
    [Theory]
    [InlineData(PokerHandType.Pair, "KH", "KS", "2D", "5C", "9D")]
    [InlineData(PokerHandType.TwoPair, "KH", "KS", "2D", "2C", "9D")]
    [InlineData(PokerHandType.ThreeOfaKind, "5H", "KS", "5D", "5C", "9D")]
    [InlineData(PokerHandType.Straight, "9C", "KD", "JH", "QS", "0C")]
    [InlineData(PokerHandType.Straight, "3H", "AS", "5S", "2D", "4C")]
    [InlineData(PokerHandType.Flush, "2D", "9D", "KD", "5D", "7D")]
    [InlineData(PokerHandType.FullHouse, "KH", "KS", "2D", "2C", "KD")]
    [InlineData(PokerHandType.FullHouse, "2H", "KS", "2D", "2C", "KD")]
    [InlineData(PokerHandType.FourOfaKind, "7H", "7S", "7D", "JC", "7C")]
    [InlineData(PokerHandType.StraightFlush, "6S", "9S", "7S", "0S", "8S")]
    [InlineData(PokerHandType.StraightFlush, "4H", "AH", "2H", "5H", "3H")]
    [InlineData(PokerHandType.RoyalFlush, "AC", "JC", "KC", "0C", "QC")]
    [InlineData(PokerHandType.Loaded8s, "8H", "8S", "8L", "8D", "8C")]
    public void APileScoresAsItsPokerHand(PokerHandType hand, params string[] cards)
    {
        Assert.Equal(hand, Score(cards));
        // Scoring must also leave no errors logged by the engine.
        Assert.Empty(Engine.errors);
    }

    /// <summary>
    /// By the test's name the "8L" card fits any suit but cannot join another: "2D 4D 5D 7D 8L" is
    /// a Flush, yet two of it only make a Pair.
    /// </summary>
    [Theory]
    [InlineData(PokerHandType.Flush, "2D", "4D", "5D", "7D", "8L")]
    [InlineData(PokerHandType.StraightFlush, "6S", "7S", "8L", "9S", "0S")]
    [InlineData(PokerHandType.StraightFlush, "8L", "9C", "0C", "JC", "QC")]
    [InlineData(PokerHandType.Straight, "5H", "6H", "7H", "8L", "9C")]
    [InlineData(PokerHandType.Pair, "2H", "3H", "8L", "8L", "9C")]
    public void TheLoadedEightMatchesAnySuitButJoinsNoTwo(PokerHandType hand, params string[] cards)
    {
        Assert.Equal(hand, Score(cards));
    }

    [Fact]
    public void APileOfFewerThanTwoCardsIsAHighCardWithNoEvent()
    {
        // An empty pile returns false and resets lastHand to HighCard; one card on pile 2 does the
        // same and records pile 2, and neither raises an event.
        Assert.False(evaluator.EvaluatePile(1));
        Assert.Equal(PokerHandType.HighCard, evaluator.lastHand.type);
        Assert.False(Place(2, "AH"));
        Assert.Equal(PokerHandType.HighCard, evaluator.lastHand.type);
        Assert.Equal(2, evaluator.lastHand.pile);
        Assert.Empty(raised);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TheEventIsRaisedOnlyWhenAPilesHandImproves()
    {
        // Trace: QQ on pile 3 is a Pair (true); 4D adds nothing (false); pile 1 scores its own
        // Pair; QD makes three of a kind; re-evaluating unchanged is false; 4H makes a full house.
        Assert.True(Place(3, "QH", "QS"));
        Assert.False(Place(3, "4D"));
        Assert.True(Place(1, "4C", "4S"));
        Assert.True(Place(3, "QD"));
        Assert.False(Place(3));
        Assert.True(Place(3, "4H"));
        Assert.Equal(new[] {
            new KeyValuePair<int, PokerHandType>(3, PokerHandType.Pair),
            new KeyValuePair<int, PokerHandType>(1, PokerHandType.Pair),
            new KeyValuePair<int, PokerHandType>(3, PokerHandType.ThreeOfaKind),
            new KeyValuePair<int, PokerHandType>(3, PokerHandType.FullHouse)
        }, raised);
        // The full house QQQ44 involves all five cards of pile 3.
        Assert.Equal(5, evaluator.lastHand.involvedCards.Count);
    }
}
