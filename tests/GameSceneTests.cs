using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Com.SelteTro.Loaded8s;
using SmartLocalization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The "Game" scene as the host opens it (--game tutorial|practice|match), played with
/// the host's drags and clicks.</summary>
public class GameSceneTests
{
    static Table Table { get { return CardGameController.Instance.GuiController.table; } }

    static Card HandCard
    {
        get
        {
            CardGameController game = CardGameController.Instance;
            return game == null || game.GuiController.table == null || !game.GuiController.IsReadyForMoveInput ? null : Table.playerHandPile.GetTopCard();
        }
    }

    static void Drag(GameSession game, string from, string to)
    {
        game.host.Run("drag " + from + " " + to);
        game.RunUntil(() => !game.host.Busy);
    }

    /// <summary>Waits for the card in hand, then drops it on the pile.</summary>
    static void Place(GameSession game, string card, int pile)
    {
        game.RunUntil(() => HandCard != null && HandCard.name == card, what: card + " in hand");
        Drag(game, card, "PlayerPile" + pile);
    }

    static void Tap(GameSession game)
    {
        game.RunUntil(() => GameSession.Find("Tutorial Hand") != null, what: "a message to tap");
        game.Click("Tutorial Message");
    }

    static string MessageText { get { return GameSession.Find("Tutorial Text").GetComponent<UnityEngine.UI.Text>().text; } }

    [Fact]
    public void TheTutorialGuidesTheFixedDeckToItsEndAndASecondVisitCanSkipIt()
    {
        using (var game = new GameSession())
        {
            Example.Scenes.GameScene.OpenFromHost("tutorial");
            Tap(game);
            Tap(game);

            game.RunUntil(() => HandCard != null, what: "the first card");
            Drag(game, "3H", "PlayerPile2");
            game.RunUntil(() => MessageText == LanguageManager.Instance.GetTextValue("tutorial-wrong-move"), what: "the wrong-move message");
            Assert.Equal(0, Table.playerPiles[2].Count);

            Place(game, "3H", 1);
            game.RunUntil(() => Table.opponentPiles[4].Count == 1, what: "the opponent's answer");
            Assert.False(Table.playerPiles[1].glowy.activeSelf);
            Place(game, "9C", 2);
            Place(game, "4D", 0);
            game.RunUntil(() => HandCard != null && HandCard.name == "7H", what: "7H");
            // Placed face up, the card of the face-down step is a wrong move: its message shows again.
            Drag(game, "7H", "PlayerPile3");
            Assert.Equal(0, Table.playerPiles[3].Count);
            string swipe = "Tutorial Text: \"" + LanguageManager.Instance.GetTextValue("tutorial-swipe") + "\"";
            game.RunUntil(() => Example.Host.Screen().Contains(swipe), what: "the swipe message on the screen");
            Drag(game, "FlipArea", "PlayerHandPile");
            Assert.False(HandCard.Revealed);
            Place(game, "7H", 3);
            Place(game, "8S", 4);
            Tap(game);
            game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.City && !Toolbox.game.playerData.tutorial, what: "the tutorial's end");

            Assert.Equal(new[] { "4D", "3H", "9C", "7H", "8S" }, System.Array.ConvertAll(Table.playerPiles, p => p.GetCardAt(0).name));
            Assert.False(Table.playerPiles[3].GetCardAt(0).Revealed);
            Assert.False(Table.playerPiles[0].GetCardAt(0).Revealed);
            Assert.All(Table.opponentPiles, p => Assert.Equal(1, p.Count));

            // A player who has finished the tutorial may skip it.
            game.Restart();
            Example.Scenes.GameScene.OpenFromHost("tutorial");
            game.RunUntil(() => GameSession.Find("Skip Button") != null, what: "the skip button");
            game.Click("Skip Button");
            game.RunUntil(() => GameSession.Find("Positive Button") != null);
            game.Click("Positive Button");
            game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.City, what: "the skip");
        }
    }

    [Fact]
    public void PracticeAlternatesWithTheBotChecksDropsAndAnnouncesHands()
    {
        using (var game = new GameSession())
        {
            Example.Scenes.GameScene.OpenFromHost("practice");
            // The prefab's deck deals from its top: 8L to the player, AS to the bot, AD, AC, AH...
            Place(game, "8L", 1);
            game.RunUntil(() => Table.opponentPiles[4].Count == 1, what: "the bot's move");
            Place(game, "AD", 2);
            Place(game, "AH", 3);
            Place(game, "KD", 0);
            Place(game, "KH", 0);
            Assert.Contains("Hand Sounds (playing Pair)", Example.Host.Screen());
            Assert.False(Table.playerPiles[0].GetCardAt(1).Revealed);

            // A third card for the hole hand in the row is refused while pile 4 is behind.
            game.RunUntil(() => HandCard != null, what: "the next card");
            // The bot's card went face down on its hole hand.
            Assert.False(Table.opponentPiles[0].GetCardAt(0).Revealed);
            Assert.False(Table.playerPiles[0].glowy.activeSelf);
            string card = HandCard.name;
            Drag(game, card, "PlayerPile0");
            Assert.Equal(2, Table.playerPiles[0].Count);
            Assert.Equal(card, HandCard.name);
            Place(game, card, 4);
            Assert.Equal(1, Table.playerPiles[4].Count);

            // Two loaded eights before the hearts still make a flush with pile 3's ace.
            foreach (string name in new[] { "8L", "8L", "2H", "5H" })
                Card.CreateCard(name, Table.playerPiles[3], true);
            CardGameController.Instance.EvaluatePile(Table.playerPiles[3]);
            Assert.Contains("Hand Sounds (playing Flush)", Example.Host.Screen());
        }
    }

    [Fact]
    public void QuitEndsTheProgramAtTheTable()
    {
        string data = Path.Combine(Path.GetTempPath(), "l8-quit-" + Guid.NewGuid().ToString("N"));
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\" \"" + data + "\" --game match")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        using (Process program = Process.Start(start))
        {
            for (string line = ""; line != "Connected"; line = program.StandardOutput.ReadLine()) Assert.NotNull(line);
            program.StandardInput.WriteLine("quit");
            bool ended = program.WaitForExit(10000);
            if (!ended) program.Kill();
            Directory.Delete(data, true);
            Assert.True(ended);
        }
    }

    [Fact]
    public void AMatchOnTheTableServerPlaysToTheEndScreenThenRematchesAndIsForfeited()
    {
        using (var game = new GameSession())
        {
            game.server.TablePace = 0.05;
            Example.Scenes.GameScene.OpenFromHost("match");
            EndGameScreen end = null;
            for (bool dropped = false; ; dropped = true)
            {
                game.RunUntil(() => HandCard != null || (end = Object.FindObjectOfType<EndGameScreen>()) != null && end.dui.gameObject.activeSelf, 60f, "a card or the end");
                if (HandCard == null) break;
                // The server's options light the piles that may take the card.
                int pile = System.Array.FindIndex(Table.playerPiles, p => p.glowy.activeSelf);
                Drag(game, HandCard.name, "PlayerPile" + pile);
                if (!dropped)
                {
                    // The connection drops while the server's answer to the move waits for the next
                    // frame, so its acknowledgement is lost. The answer comes again on the reconnect
                    // and is acknowledged at once: the server does not wait out its ack time.
                    Thread.Sleep(300);
                    game.server.DropTableConnections();
                    Thread.Sleep(100);
                    game.RunUntil(() => HandCard != null, 3f, "the next card");
                    continue;
                }
                game.RunUntil(() => HandCard == null);
            }
            Assert.All(Table.playerPiles, p => Assert.Equal(5, p.Count));
            Assert.All(Table.opponentPiles, p => Assert.DoesNotContain("00", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 5), i => p.GetCardAt(i).name)));
            Assert.NotNull(GameSession.Find("Rematch Button"));
            game.RunUntil(() => end.exp.text != "", what: "the end screen's texts");
            Assert.Contains(end.exp.text, new[] { "30", "50", "100" });

            game.Click("Rematch Button");
            game.RunUntil(() => HandCard != null, what: "the rematch's first card");
            Assert.False(end.dui.gameObject.activeSelf);
            Assert.All(Table.playerPiles, p => Assert.Equal(0, p.Count));

            game.Click("Back Button");
            game.RunUntil(() => GameSession.Find("Negative Button") != null);
            game.Click("Negative Button");
            // The forfeit goes out on the socket's threads; leaving the scene kills the socket, which
            // at the game's frame rate comes long after.
            System.Threading.Thread.Sleep(300);
            game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.City, what: "leaving the table");
            // The forfeit closed the table: there is no game to reconnect to.
            RoomResponse room = null;
            NetworkController.instance.Reconnect(r => room = r);
            game.RunUntil(() => room != null);
            Assert.NotEqual(ErrorType.ALL_FINE, room.error);

            // A table server that cannot be reached: the reconnects give up, the last connection is
            // closed and its send thread ends.
            game.Restart();
            Example.Scenes.GameScene.OpenFromHost("match");
            game.RunUntil(() => HandCard != null, what: "a new match's card");
            game.server.TableOffline = true;
            string failed = LanguageManager.Instance.GetTextValue("failed-connect");
            game.RunUntil(() => GameSession.Find("Message Text") != null && GameSession.Find("Message Text").GetComponent<UnityEngine.UI.Text>().text == failed, what: "failed-connect");
            ClientSocket client = (ClientSocket)GameSession.Field(LocalNetworkController.instance, "socket");
            Assert.Throws<ObjectDisposedException>(() => ((Socket)GameSession.Field(client, "socket")).Available);
            Assert.True(((Thread)GameSession.Field(client, "sendThread")).Join(2000));
        }
    }
}
