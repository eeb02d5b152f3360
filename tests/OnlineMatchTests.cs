using System.Linq;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.GameTable;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Pile = Com.SelteTro.Loaded8s.GameTable.Pile;

/// <summary>Matches at the card table against the table server of the stand-in, over TCP.</summary>
public class OnlineMatchTests
{
    readonly ITestOutputHelper output;
    public OnlineMatchTests(ITestOutputHelper o) { output = o; }

    static GameSession AtTable(GameLocation location, int cost)
    {
        var game = new GameSession();
        game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
        game.Click("Guest Button");
        game.RunUntil(() => Toolbox.game.playerData != null && Toolbox.store != null && GameSession.Find("Message Blocker") != null, what: "the guest login");
        game.Click("Negative Button");
        Toolbox.store.CloseStore();
        Toolbox.game.GoToTable(location, cost);
        game.RunUntil(() => Object.FindObjectOfType<MultiPlayerController>() != null, what: "the table");
        return game;
    }

    [Fact]
    public void Explore()
    {
        using (GameSession game = AtTable(GameLocation.Casino, 100))
        {
            TableController table = Object.FindObjectOfType<TableController>();
            for (int turn = 0; turn < 25; turn++)
            {
                game.RunUntil(() => table.handPile.top != null && table.handPile.cardIsInteractable && table.playerPiles.Any(p => p.interactable), 30f, "my card " + turn);
                game.Run(1);
                Pile pile = table.playerPiles.First(p => p.interactable);
                game.Click(pile.name);
                output.WriteLine("turn " + turn + " " + pile.name + " " + string.Join(",", table.playerPiles.Select(p => p.count)));
            }
            game.RunUntil(() => GameSession.Find("End Game Panel") != null, 30f, "the end");
            game.Run(24);
            output.WriteLine(Example.Host.Screen());
            foreach (var e in Engine.errors) output.WriteLine(e.ToString());
        }
    }
}
