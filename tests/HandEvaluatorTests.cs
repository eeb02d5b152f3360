using System.Collections.Generic;
using Com.SelteTro.Loaded8s.GameTable;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HandEvaluatorTests : System.IDisposable
{
    readonly HandEvaluator evaluator;
    readonly List<PokerHandType> raised = new List<PokerHandType>();

    public HandEvaluatorTests()
    {
        Engine.Shutdown();
        var table = new GameObject("Table");
        evaluator = table.AddComponent<HandEvaluator>();
        evaluator.piles = new Pile[5];
        for (int i = 0; i < 5; i++)
        {
            var pile = new GameObject("Pile" + i, typeof(RectTransform));
            pile.transform.SetParent(table.transform);
            evaluator.piles[i] = pile.AddComponent<Pile>();
        }
        evaluator.onPileHandChanged += (type, pile, cards) => raised.Add(type);
        Engine.Step();
    }

    public void Dispose() { Engine.Shutdown(); }

    PokerHandType Score(params string[] cards)
    {
        Pile pile = evaluator.piles[0];
        foreach (string name in cards)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            var card = go.AddComponent<Card>();
            card.flipper = go.AddComponent<FlippingUIElement>();
            go.SetActive(true);
            pile.PlaceCard(card);
        }
        evaluator.EvaluatePile(0);
        return evaluator.lastHand.type;
    }

    [Fact]
    public void AFullPileScoresAsItsPokerHand()
    {
        Assert.Equal(PokerHandType.FullHouse, Score("KH", "KS", "2D", "2C", "KD"));
        Assert.Equal(PokerHandType.FullHouse, Assert.Single(raised));
        Assert.Empty(Engine.errors);
    }
}
