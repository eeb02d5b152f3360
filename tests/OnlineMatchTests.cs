/*
 * Plays online matches at the card table against the server that game.server runs on the loopback
 * address. Guest and AtTable log in through the login screen and reach the venue or the table;
 * MyCard, Tap, Place and PlayToEnd then drive the player's turns by polling GameSession for named
 * objects and clicking glowing piles until the end screen appears. OnServer reads an account's
 * fields out of the server's private data by reflection, so the tests can compare the client's
 * display with the server's records. Rival is a second client speaking the table protocol over its
 * own TCP connection, for tests that need a real opponent to forfeit or leave. Each test owns one
 * GameSession and disposes it at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.GameTable;
using Newtonsoft.Json.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Card = Com.SelteTro.Loaded8s.GameTable.Card;
using Pile = Com.SelteTro.Loaded8s.GameTable.Pile;
using ClientSocket = Com.SelteTro.Loaded8s.GameTable.ClientSocket;
using Object = UnityEngine.Object;

/// <summary>
/// Matches at the card table ("Table", Location.GameTable) through MultiPlayerController,
/// ClientServerProtocol and ClientSocket, against the stand-in's table server on 127.0.0.1.
/// </summary>
public class OnlineMatchTests
{
    /// <summary>A guest logged in through the login screen, at the table of The 8.</summary>
    static GameSession AtTable()
    {
        // Guest first, then the venue's "Table Button", then frames until the first card is dealt.
        GameSession game = Guest();
        game.Click("Table Button");
        WaitForTable(game);
        return game;
    }

    /// <summary>A guest logged in through the login screen, in The 8.</summary>
    static GameSession Guest()
    {
        var game = new GameSession();
        // A pace of 0.05 keeps the server's table timing short; the forfeit test raises it to 1 so
        // a second player can join first.
        game.server.TablePace = 0.05;
        game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
        game.Click("Guest Button");
        InVenue(game);
        return game;
    }

    static void InVenue(GameSession game)
    {
        // The venue counts as ready once its "Table Button" exists and loading has finished.
        game.RunUntil(() => GameSession.Find("Table Button") != null && !Toolbox.loading.isLoading, what: "the venue's table");
    }

    static void WaitForTable(GameSession game)
    {
        // The table is ready once the "Multi Player" object exists and the hand pile holds a card.
        game.RunUntil(() => GameSession.Find("Multi Player") != null && Table.handPile.top != null, what: "the table's first card");
    }

    /// <summary>
    /// Looked up on every access, so after a rematch or a new table the current controller is
    /// found.
    /// </summary>
    static TableController Table { get { return Object.FindObjectOfType<TableController>(); } }

    static void Message(GameSession game, string key)
    {
        string text = LanguageManager.Instance.GetTextValue(key) ?? key;
        // The key's localized text is expected, or the key itself when it has none.
        game.RunUntil(() => GameSession.Find("Message Blocker") != null && GameSession.Find("Message Text").GetComponent<Text>().text == text, what: key);
    }

    static bool EndScreen()
    {
        return GameSession.Find("End Game Panel") != null;
    }

    /// <summary>The player's dealt card once it takes input (null when the end screen came instead).</summary>
    static Card MyCard(GameSession game)
    {
        TableController table = Table;
        // && binds tighter than ||, so the wait ends at the end screen, or at a dealt card that
        // takes input while at least one player pile glows.
        game.RunUntil(() => EndScreen() || table.handPile.top != null && table.handPile.cardIsInteractable && table.playerPiles.Any(p => p.interactable), what: "the player's card");
        return EndScreen() ? null : table.handPile.top;
    }

    /// <summary>A tap on the card turns it over.</summary>
    static void Tap(GameSession game, Card card)
    {
        Assert.True(PointerInput.Click(card.gameObject));
        // Twelve frames let the flip finish before the next step.
        game.Run(12);
    }

    /// <summary>The card goes to a glowing pile, one holding its rank if there is one.</summary>
    static void Place(GameSession game, Card card)
    {
        // MyCard only returns a card while some pile is interactable, so lit is not empty here.
        List<Pile> lit = Table.playerPiles.Where(p => p.interactable).ToList();
        // The first character of a card's name is taken as its rank; failing a match, the first
        // lit pile is used.
        Pile pile = lit.FirstOrDefault(p => p.cardsInPile.Any(c => c.name[0] == card.name[0])) ?? lit[0];
        game.Click(pile.name);
    }

    static void PlayToEnd(GameSession game)
    {
        // MyCard returns null once the end screen shows, which ends the loop; 48 more frames let
        // the results settle.
        for (Card card = MyCard(game); card != null; card = MyCard(game)) Place(game, card);
        game.Run(48);
    }

    static Pile PlayerPile(int i) { return Table.playerPiles[i]; }

    [Fact]
    public void AMatchIsJoinedPlayedCardByCardScoredAndRewarded()
    {
        using (GameSession game = AtTable())
        {
            GameLocation location; int cost, port; string ip, token;
            Toolbox.game.GetTableNetworkData(out location, out cost, out ip, out port, out token);
            Assert.Equal(new object[] { GameLocation.Casino, 100, "127.0.0.1", game.server.TablePort }, new object[] { location, cost, ip, port });
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal(Location.GameTable, Toolbox.scene.currentLocation.location);
            int yonies = Toolbox.game.playerData.myYonies;
            var hands = new List<PokerHandType>();
            HandEvaluator evaluator = Object.FindObjectOfType<HandEvaluator>();
            evaluator.onPileHandChanged += (type, pile, cards) => hands.Add(type);

            // The flip button turns the dealt card face down, and it stays so on its row pile.
            Card card = MyCard(game);
            Assert.NotEqual("", GameSession.Find("Opponent Profile Name").GetComponent<Text>().text);
            // The flip button turns the dealt card face down before it is placed on pile 1.
            game.Click("Flip Button");
            game.Run(12);
            game.Click("Player Pile 1");
            card = MyCard(game);
            Assert.False(PlayerPile(1).top.revealed);
            // After the first placement the opponent has placed one card.
            Assert.Equal(1, Table.opponentPiles.Sum(p => p.count));

            // A pile the server does not allow (a row pile's second card in the first line) sends
            // the card back to the hand.
            PlayerPile(1).interactable = true; // as if it still glowed
            game.Click("Player Pile 1");
            // The card lands on pile 1 at first, and only the server's refusal moves it back to
            // the hand.
            Assert.Same(card, PlayerPile(1).top);
            game.RunUntil(() => Table.handPile.top == card, what: "the refused card back in the hand");
            Assert.False(PlayerPile(1).interactable);

            // Pile 1 gets its second face-down card by a tap; with two it takes only face-up cards.
            bool narrowed = false;
            for (; card != null; card = MyCard(game))
            {
                int down = PlayerPile(1).cardsInPile.Count(c => !c.revealed);
                // While pile 1 still takes cards and holds fewer than two face-down ones, each
                // card is tapped face down and placed there.
                if (PlayerPile(1).interactable && down < 2)
                {
                    Tap(game, card);
                    game.Click("Player Pile 1");
                    continue;
                }
                // Once pile 1 holds two face-down cards, tapping the card face down makes the pile
                // stop glowing and tapping it back restores it; this is checked once.
                if (PlayerPile(1).interactable && !narrowed)
                {
                    Tap(game, card);
                    Assert.False(PlayerPile(1).interactable);
                    Tap(game, card);
                    Assert.True(PlayerPile(1).interactable);
                    narrowed = true;
                }
                Place(game, card);
            }
            Assert.True(narrowed);
            Assert.Equal(2, PlayerPile(1).cardsInPile.Count(c => !c.revealed));
            game.Run(48);

            // The hands made on the way were announced; the end screen shows the server's results.
            Assert.NotEmpty(hands);
            // The announcer's animator shows the last hand reported by the evaluator.
            Assert.Equal((int)hands.Last(), Object.FindObjectOfType<HandAnimator>().animator.GetInteger("TextEffectNumber"));
            EndGameData data = Object.FindObjectOfType<ClientServerProtocol>().lastEndGameData;
            CardsController pool = Object.FindObjectOfType<CardsController>();
            // The end screen must match the server's EndGameData: "me : opponent" scores, the
            // reward amount, a flag per winning pile, the best hand's sprites and the opponent's
            // revealed piles.
            Assert.Equal(data.gameResult.me + " : " + data.gameResult.opponent, GameSession.Find("Result").GetComponent<Text>().text);
            Assert.Equal(data.yonis.amount.ToString(), GameSession.Find("End Yonies").GetComponent<Text>().text);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(data.winPiles.player.Contains(i), GameSession.Find("Player Flags " + i) != null);
                Assert.Same(pool.GetCard(data.bestHand.cards[i]).me.sprite, GameSession.Find("Best Hand Card " + i).GetComponent<Image>().sprite);
                Assert.Equal(data.opponentPiles[i].cards.Select(c => c.name), Table.opponentPiles[i].cardsInPile.Select(c => c.name));
            }
            // The player's yonies settle at the amount before, less the cost of 100, plus the
            // reward.
            game.RunUntil(() => Toolbox.game.playerData.myYonies == yonies - 100 + data.yonis.amount, what: "the rewards");
            Assert.NotNull(GameSession.Find("Rematch Button"));
        }
    }

    /// <summary>A field of the player's account on the server stand-in.</summary>
    static int OnServer(GameSession game, string userName, string field)
    {
        // Reads the server's private instance field "data", then the account in its public
        // "accounts" whose "userName" matches; First throws when none does.
        object data = typeof(Loaded8sServer.StandInServer).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.server);
        object account = ((IEnumerable)data.GetType().GetField("accounts").GetValue(data)).Cast<object>()
            .First(a => (string)a.GetType().GetField("userName").GetValue(a) == userName);
        object value = account.GetType().GetField(field).GetValue(account);
        // A bool field comes back as 1 or 0; any other field is cast to int.
        return value is bool ? ((bool)value ? 1 : 0) : (int)value;
    }

    static string Shown(string name) { return GameSession.Find(name).GetComponent<Text>().text; }

    [Fact]
    public void AReturningPlayerPlaysAtTheVenuesTablesAndTheMatchThatReachesALevelShowsThePopup()
    {
        using (var game = new GameSession())
        {
            game.server.TablePace = 0.05;
            game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
            game.host.Run("type Username player");
            game.host.Run("type Password secret1");
            game.Click("Login Button");
            InVenue(game);

            // "player" is a won match short of level 6 (four lost ones do it too); the match that
            // reaches it brings the popup, which clears the server's flag.
            for (int i = 0; ; i++)
            {
                // The account "player" must reach level 6 within four matches, whether won or
                // lost.
                Assert.True(i < 4);
                // Yonies are read from the server before each match to check the reward
                // afterwards.
                int yonies = OnServer(game, "player", "yonies");
                game.Click("Table Button");
                WaitForTable(game);
                PlayToEnd(game);
                EndGameData data = Object.FindObjectOfType<ClientServerProtocol>().lastEndGameData;
                game.RunUntil(() => Toolbox.game.playerData.myYonies == yonies - 100 + data.yonis.amount, what: "the rewards");
                // Stops at the match that passes level 5, so its end screen is where the popup
                // appears.
                if (Toolbox.game.playerData.level > 5) break;
                game.Click("End Exit Button");
                InVenue(game);
            }
            game.RunUntil(() => GameSession.Find("Level Up Popup Panel") != null && GameSession.Find("Level Up Popup Panel").GetComponent<CanvasGroup>().alpha == 1f, what: "the level-up popup");
            Assert.Equal("6", Shown("Level Up Popup Level"));
            // Showing the popup must clear the account's levelUp flag on the server.
            game.RunUntil(() => OnServer(game, "player", "levelUp") == 0, what: "ResetLevelUp");
            game.Click("End Exit Button");
            InVenue(game);

            // In the city the global UI shows the server's values.
            game.Click("City Exit");
            game.RunUntil(() => GameSession.Find("Profile Block") != null && GameSession.Find("Profile Block").GetComponent<CanvasGroup>().alpha == 1f, what: "the city's HUD");
            Assert.Equal(OnServer(game, "player", "yonies").ToString(), Shown("Yonies"));
            Assert.Equal("6", Shown("Level"));
            // The experience text is "current/max", with max taken from GetMaxExp for level 6.
            Assert.Equal(OnServer(game, "player", "experience") + "/" + Toolbox.game.GetMaxExp(6), Shown("Experience Text"));

            // The Legacy bar's table has its own kind and cost.
            game.Click("Legacy");
            InVenue(game);
            int before = OnServer(game, "player", "yonies");
            game.Click("Table Button");
            WaitForTable(game);
            GameLocation location; int cost, port; string ip, token;
            Toolbox.game.GetTableNetworkData(out location, out cost, out ip, out port, out token);
            // The Legacy bar's table is of kind Legacy and costs 250.
            Assert.Equal(new object[] { GameLocation.Legacy, 250 }, new object[] { location, cost });
            PlayToEnd(game);
            EndGameData last = Object.FindObjectOfType<ClientServerProtocol>().lastEndGameData;
            // The server's yonies change by the cost of 250 and the match's reward.
            Assert.Equal(before - 250 + last.yonis.amount, OnServer(game, "player", "yonies"));
        }
    }

    static void BackAtLastLocation(GameSession game)
    {
        // Back means the scene is at the player's saved location and the table's "Multi Player"
        // object is gone.
        game.RunUntil(() => Toolbox.scene.currentLocation.location == Toolbox.game.playerData.currentLocation && GameSession.Find("Multi Player") == null, what: "the last location");
    }

    [Fact]
    public void ARematchDealsANewGameAndLeavingDuringPlayForfeitsAfterTheQuestion()
    {
        using (GameSession game = AtTable())
        {
            PlayToEnd(game);
            game.Click("Rematch Button");
            // A rematch closes the end screen and deals afresh: no player cards, one opponent
            // card.
            game.RunUntil(() => !EndScreen(), what: "the end screen to close");
            Card card = MyCard(game);
            Assert.False(EndScreen());
            Assert.Equal(0, Table.playerPiles.Sum(p => p.count));
            Assert.Equal(1, Table.opponentPiles.Sum(p => p.count));
            Place(game, card);

            game.Click("Exit Button");
            Message(game, "leave-game");
            // Declining the question keeps the match going, so the next card still comes.
            game.Click("Positive Button"); // "no"
            card = MyCard(game);
            game.Click("Exit Button");
            Message(game, "leave-game");
            // Accepting leaves the match and returns to the last location with no message box
            // left.
            game.Click("Negative Button"); // "yes"
            BackAtLastLocation(game);
            Assert.Null(GameSession.Find("Message Blocker"));
        }
    }

    [Fact]
    public void WithoutARematchTheGameIsOverANewGameIsOfferedAndLeavingAfterAMatchAsksNothing()
    {
        using (GameSession game = AtTable())
        {
            PlayToEnd(game);
            Assert.NotNull(GameSession.Find("Rematch Button"));
            // The server's rematch window runs in real time, so the thread sleeps; frames then run
            // with short sleeps, at most 48, until the rematch button disappears.
            Thread.Sleep(1000); // the server's rematch time, paced; the client's countdown is far from out
            for (int i = 0; i < 48 && GameSession.Find("Rematch Button") != null; i++)
            {
                game.Run(1);
                Thread.Sleep(10);
            }
            Assert.Null(GameSession.Find("Rematch Button"));
            GameLocation location; int cost, port; string ip, token, first;
            Toolbox.game.GetTableNetworkData(out location, out cost, out ip, out port, out first);
            // The token of the finished match is kept to show that "New Game Button" joins a new
            // table with a different token, still Casino at 100.
            game.Click("New Game Button");
            game.RunUntil(() => !EndScreen() && GameSession.Find("Waiting For Player") != null, what: "the new table");
            WaitForTable(game);
            Toolbox.game.GetTableNetworkData(out location, out cost, out ip, out port, out token);
            Assert.Equal(new object[] { GameLocation.Casino, 100 }, new object[] { location, cost });
            Assert.NotEqual(first, token);

            PlayToEnd(game);
            game.Click("End Exit Button");
            game.Run(1);
            // Leaving after a finished match asks nothing: one frame later no message box is up.
            Assert.Null(GameSession.Find("Message Blocker"));
            BackAtLastLocation(game);
        }
    }

    [Fact]
    public void ADroppedConnectionReconnectsWithTheGameTokenAndWhenItCannotTheDialogsTakeThePlayerBack()
    {
        using (GameSession game = AtTable())
        {
            Card card = MyCard(game);
            // After a dropped connection and 48 frames the client has reconnected, so the
            // placement is accepted and the next card is dealt.
            game.server.DropTableConnections();
            game.Run(48);
            Place(game, card);
            Assert.NotNull(MyCard(game));
            Assert.Equal(1, Table.playerPiles.Sum(p => p.count));

            // Lost past the server's wait, the seat is forfeited: the reconnect finds no room.
            game.server.DropTableConnections();
            // Real time passes the server's wait for the lost player, so the reconnect finds no
            // room and the "disconnected" box appears.
            Thread.Sleep(2500);
            Message(game, "disconnected");
            game.Click("Ambiguous Button");
            BackAtLastLocation(game);

            // A table server that cannot be reached: the reconnects give up, the last connection is
            // closed and its send thread ends.
            game.Click("Table Button");
            WaitForTable(game);
            MyCard(game);
            // With the table server unreachable, the reconnects give up with "failed-connect".
            game.server.TableOffline = true;
            Message(game, "failed-connect");
            // The private "socket" field of ClientServerProtocol holds the ClientSocket; its own
            // Socket throws ObjectDisposedException once closed, and its send thread must end
            // within two seconds.
            ClientSocket client = (ClientSocket)GameSession.Field(Object.FindObjectOfType<ClientServerProtocol>(), "socket");
            Assert.Throws<ObjectDisposedException>(() => ((Socket)GameSession.Field(client, "socket")).Available);
            Assert.True(((Thread)GameSession.Field(client, "sendThread")).Join(2000));
            game.Click("Ambiguous Button");
            BackAtLastLocation(game);
        }
    }

    /// <summary>The hint panel is faded in and its text has flowed in full.</summary>
    static bool Hint(string name)
    {
        GameObject panel = GameSession.Find(name);
        // A hint counts as shown once its panel is at full alpha and its "Close" object exists.
        return panel != null && panel.GetComponent<CanvasGroup>().alpha == 1f && GameSession.Find(name + " Close") != null;
    }

    [Fact]
    public void APracticeMatchOfTheTutorialShowsTheServersHintsAndEndsTheTutorial()
    {
        using (var game = new GameSession())
        {
            game.server.TablePace = 0.05;
            game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
            // A new account goes into the tutorial, which opens a store holding "starter_hat".
            foreach (string line in new[] { "RegisterUsername learner", "RegisterPassword secret12", "ConfirmPassword secret12", "DisplayName Learner", "Email l@x.com" })
                game.host.Run("type " + line);
            game.Click("Register Button");
            game.RunUntil(() => GameSession.Find("Item starter_hat") != null, what: "the tutorial store");
            game.Run(24);
            game.Click("Item starter_hat");
            game.Run(1);
            // Buying the starter item, confirmed with the positive button, leads to the tutorial's
            // practice table.
            game.Click("Starter Buy Button");
            Message(game, "buy-item");
            game.Click("Positive Button");
            WaitForTable(game);
            GameLocation location; int cost, port; string ip, token;
            Toolbox.game.GetTableNetworkData(out location, out cost, out ip, out port, out token);
            // The practice table is free and the tutorial flag stays on during it.
            Assert.Equal(new object[] { GameLocation.Practice, 0 }, new object[] { location, cost });
            Assert.True(Toolbox.game.playerData.tutorial);

            Card card = MyCard(game);
            game.RunUntil(() => Hint("Top Hint"), what: "the first hint");
            Assert.NotEqual("", GameSession.Find("Top Hint Text").GetComponent<Text>().text);
            Place(game, card);
            card = MyCard(game);
            // The second hint appears at the bottom once the top hint is gone or faded to zero.
            game.RunUntil(() => Hint("Bottom Hint") && (GameSession.Find("Top Hint") == null || GameSession.Find("Top Hint").GetComponent<CanvasGroup>().alpha == 0f), what: "the second hint");
            Assert.NotEqual("", GameSession.Find("Bottom Hint Text").GetComponent<Text>().text);
            Place(game, card);

            PlayToEnd(game);
            // Finishing the practice match turns the tutorial flag off.
            game.RunUntil(() => !Toolbox.game.playerData.tutorial, what: "the tutorial's end");
        }
    }

    [Fact]
    public void TheTablesSoundMenuTogglesMusicAndSound()
    {
        using (GameSession game = AtTable())
        {
            game.Click("Sound Menu Button");
            // Each toggle clears its persistent flag and swaps its button for the "Off" one; the
            // sound text shows the localized "off".
            game.Click("Music On Button");
            Assert.False(Toolbox.game.persistentData.music);
            Assert.NotNull(GameSession.Find("Music Off Button"));
            game.Click("Sound On Button");
            Assert.False(Toolbox.game.persistentData.sound);
            Assert.Equal(LanguageManager.Instance.GetTextValue("off"), GameSession.Find("Sound Text").GetComponent<Text>().text);
            game.Click("Sound Off Button");
            game.Click("Music Off Button");
            // Clicking both "Off" buttons turns both flags back on, and a second click on the menu
            // button closes the menu.
            Assert.True(Toolbox.game.persistentData.music && Toolbox.game.persistentData.sound);
            game.Click("Sound Menu Button");
            Assert.Null(GameSession.Find("Sound Menu"));
        }
    }

    [Fact]
    public void AnOpponentsForfeitIsATechnicalLossForThePlayerAndAnOpponentLeavingAfterTheMatchIsTold()
    {
        using (GameSession game = Guest())
        {
            // Raised before the table button so the server waits long enough for the Rival to be
            // seated as the opponent.
            game.server.TablePace = 1; // the server waits for a second player before it seats the bot
            game.Click("Table Button");
            using (var rival = new Rival(game.server))
            {
                WaitForTable(game);
                Assert.Equal(rival.name, GameSession.Find("Opponent Profile Name").GetComponent<Text>().text);
                // The rival's forfeit ends the match with no rematch on offer and a reward of 200.
                rival.Send("PlayerForfeit");
                game.RunUntil(() => EndScreen() && GameSession.Find("New Game Button") != null, what: "the technical loss");
                Assert.Null(GameSession.Find("Rematch Button"));
                Assert.Equal("200", GameSession.Find("End Yonies").GetComponent<Text>().text);
            }

            game.Click("New Game Button");
            game.RunUntil(() => GameSession.Find("Waiting For Player") != null, what: "the new table");
            using (var rival = new Rival(game.server))
            {
                WaitForTable(game);
                game.server.TablePace = 0.05;
                PlayToEnd(game);
                // The rival placed 25 cards over the whole match.
                Assert.Equal(25, rival.placed);
                // The rival leaving after the match is reported with "player-left", and "to-last"
                // returns to the last location.
                rival.Send("PlayerExited");
                Message(game, "player-left");
                game.Click("Negative Button"); // "to-last"
                BackAtLastLocation(game);
            }
        }
    }

    /// <summary>A second player at the table: a guest of the HTTP stand-in that speaks the table
    /// protocol on its own connection, acknowledges each command and plays the first allowed option.</summary>
    sealed class Rival : IDisposable
    {
        /// <summary>
        /// One TCP connection to the table server, used as the lock for writes made from both
        /// threads.
        /// </summary>
        readonly TcpClient tcp = new TcpClient();
        public readonly string name;
        /// <summary>
        /// Incremented by the reader thread and read by the test thread.
        /// </summary>
        public volatile int placed;

        public Rival(Loaded8sServer.StandInServer server)
        {
            // Logs in over HTTP as a guest, asks GetServer for a table ticket with the session
            // token, connects to the table port and joins the Casino table at cost 100 before
            // reading starts.
            JToken me = Api(server, "AuthenticateGuest", "deviceId", "rival-device");
            name = (string)me["displayName"];
            string ticket = (string)Api(server, "GetServer", "token", (string)me["token"])["token"];
            tcp.Connect("127.0.0.1", server.TablePort);
            Send("JoinGame", new JObject { ["token"] = ticket, ["cost"] = 100, ["location"] = "Casino" });
            new Thread(Read) { IsBackground = true }.Start();
        }

        static JToken Api(Loaded8sServer.StandInServer server, string path, string key, string value)
        {
            // Posts the form with version "test" and the one key and value, and returns the
            // reply's "data" object.
            using (var web = new WebClient())
                return JObject.Parse(Encoding.UTF8.GetString(web.UploadValues(server.ApiUrl + path, new NameValueCollection { { "version", "test" }, { key, value } })))["data"];
        }

        public void Send(string command, JToken data = null)
        {
            // Each message is JSON with "command" and "data", followed by ClientSocket.eof;
            // missing data is sent as JSON null.
            byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["command"] = command, ["data"] = data ?? JValue.CreateNull() } + ClientSocket.eof);
            // Locked so the reader's acknowledgements and the test's own sends do not interleave
            // on the stream.
            lock (tcp) tcp.GetStream().Write(bytes, 0, bytes.Length);
        }

        void Read()
        {
            var buffer = new byte[4096];
            string text = "";
            try
            {
                for (int n; (n = tcp.GetStream().Read(buffer, 0, buffer.Length)) > 0; )
                {
                    // Text accumulates across reads; a message split between reads stays in text
                    // until its eof arrives.
                    text += Encoding.UTF8.GetString(buffer, 0, n);
                    int end;
                    while ((end = text.IndexOf(ClientSocket.eof, StringComparison.Ordinal)) >= 0)
                    {
                        JObject message = JObject.Parse(text.Substring(0, end));
                        text = text.Substring(end + ClientSocket.eof.Length);
                        string command = (string)message["command"];
                        // Pong is neither acknowledged nor answered.
                        if (command == "Pong") continue;
                        // Every other command is echoed back as its acknowledgement before being
                        // acted on.
                        Send(command);
                        JToken data = message["data"];
                        // Dealer cards named "00" are acknowledged but not played.
                        if (command == "DealerCard" && (string)data["card"] != "00")
                        {
                            int option = data["options"].Select(o => (bool)o).ToList().IndexOf(true);
                            // The first true option picks the move: option 0 is pile 0 face down,
                            // 1 to 4 are those piles face up, 5 to 8 are piles 1 to 4 face down;
                            // option 6 sends pile 2 with revealed false.
                            Send("AddedCard", new JObject { ["pile"] = option > 4 ? option - 4 : option, ["revealed"] = option > 0 && option < 5 });
                            placed++;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public void Dispose() { tcp.Close(); }
    }
}
