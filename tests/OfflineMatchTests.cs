using System.Linq;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.GameTable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Card = Com.SelteTro.Loaded8s.GameTable.Card;

/// <summary>The table scene of the example, opened with no online location: a match against the computer.</summary>
public class OfflineMatchTests : System.IDisposable
{
    readonly TableController table;

    public OfflineMatchTests()
    {
        Engine.Shutdown();
        Toolbox.scene = null;
        SceneManager.RegisterScene("Table", () => {
            Example.Scenes.TableScene.Build();
            // Only kings are left in the pool, so a second card on a pile makes a pair to announce.
            foreach (Transform prototype in GameObject.Find("Cards Pool").transform.Cast<Transform>().ToArray())
                if (prototype.name[0] != 'K') Object.DestroyImmediate(prototype.gameObject);
        });
        SceneManager.LoadScene("Table");
        Engine.Step();
        table = Object.FindObjectOfType<TableController>();
    }

    public void Dispose() { Engine.Shutdown(); }

    static void Run(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end; ) Engine.Step();
    }

    /// <summary>Runs frames until the player's card is dealt (the hand card takes input); the seconds waited.</summary>
    float WaitForPlayersCard()
    {
        float start = Time.time;
        do Engine.Step(); while (!table.handPile.cardIsInteractable && Time.time < start + 3f);
        Assert.True(table.handPile.cardIsInteractable);
        float waited = Time.time - start;
        Engine.Step(); // the piles show their glow in their next Update
        return waited;
    }

    /// <summary>A tap on the hand card turns it over; the frames of its turn follow.</summary>
    void Tap()
    {
        Assert.True(PointerInput.Click(table.handPile.top.gameObject));
        Run(0.5f);
    }

    static void Click(string name)
    {
        Assert.True(PointerInput.Click(GameObject.Find(name)));
    }

    bool[] Allowed()
    {
        return table.playerPiles.Select(p => p.interactable && p.transform.Find(p.name.Replace(" ", "") + "Glow").gameObject.activeSelf).ToArray();
    }

    int[] Counts(bool player)
    {
        return (player ? table.playerPiles : table.opponentPiles).Select(p => p.count).ToArray();
    }

    [Fact]
    public void TheComputerMatchDealsTakesClicksPlaysOnTimeOutAndAnnouncesThePlayersHands()
    {
        Assert.Null(GameObject.Find("Multi Player"));
        Run(1.8f);
        Assert.Null(table.handPile.top);
        Run(0.4f);
        Assert.NotNull(table.handPile.top);
        Assert.Equal(new[] { true, true, true, true, true }, Allowed());

        var announcer = Object.FindObjectOfType<HandAnimator>();
        Animator animator = announcer.animator;
        int[] placements = { 2, 0, 0 };
        for (int turn = 0; turn < placements.Length; turn++)
        {
            Card dealt = table.handPile.top;
            Click("Player Pile " + placements[turn]);
            Assert.Same(dealt, table.playerPiles[placements[turn]].top);
            Assert.Equal(new bool[5], Allowed());
            Assert.InRange(WaitForPlayersCard(), 0.5f, 2.1f);
            Assert.Equal(turn + 1, Counts(false).Sum());
        }
        // The hole pile's second king made a pair, scored and announced.
        Assert.Equal((int)PokerHandType.Pair, animator.GetInteger("TextEffectNumber"));
        Assert.Contains("Hand Announcer (playing Pair)", Example.Host.Screen());
        Assert.Equal(PokerHandType.Pair, announcer.evaluator.lastHand.type);
        Assert.Equal(0, announcer.evaluator.lastHand.pile);

        // The hole pile has had its two cards of this line, and a row pile takes one card a line.
        Assert.Equal(new[] { false, true, false, true, true }, Allowed());
        Run(11.8f);
        Assert.Equal(3, Counts(true).Sum());
        Run(0.4f);
        int[] counts = Counts(true);
        Assert.Equal(new[] { 2, 1 }, new[] { counts[0], counts[2] });
        Assert.Equal(1, counts[1] + counts[3] + counts[4]);

        // The computer's moves follow the same rules.
        WaitForPlayersCard();
        int[] opponent = Counts(false);
        Assert.Equal(4, opponent.Sum());
        Assert.True(opponent[0] <= 2 && opponent.Skip(1).All(c => c <= 1));

        // Two more lines of row cards, those of one pile turned face down by a tap before placing.
        int faceDown = new[] { 1, 3, 4 }.First(p => counts[p] == 0);
        while (Counts(true).Skip(1).Any(c => c < 2))
        {
            int pile = table.playerPiles[faceDown].interactable && Counts(true)[faceDown] < 2 ? faceDown
                : Enumerable.Range(1, 4).First(p => table.playerPiles[p].interactable && p != faceDown);
            if (pile == faceDown) Tap();
            Click("Player Pile " + pile);
            WaitForPlayersCard();
        }
        Assert.True(table.playerPiles[faceDown].cardsInPile.All(c => !c.revealed));
        // A row pile takes three cards a line now, but no third face-down one.
        Assert.True(Allowed()[faceDown]);
        Tap();
        Assert.False(Allowed()[faceDown]);
        Assert.True(Allowed()[0]);
        Assert.All(Engine.errors, e => Assert.Contains("SoundOverlay.Start", e.StackTrace));
    }
}
