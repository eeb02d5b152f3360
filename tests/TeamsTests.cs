/*
 * Checks the club house, the tournament scene and the profile against accounts set up on the
 * server object by reflection. LogIn reads the private data field of StandInServer, creates an
 * account with NewAccount, sets its fields from name and value pairs, then logs in through the
 * login panel. The returned account object is read later with Get to see what the server stored.
 * The tests wait for scenes by name, click and drag, answer message boxes, and most end by
 * requiring Engine.errors to be empty.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Characters;
using Com.SelteTro.Loaded8s.Tournament;
using Loaded8sServer;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The club house (teams, the tournament's door, the crowd), the tournament scene and the player's
/// profile, with players set up on the server stand-in as a server would hold them.
/// </summary>
public class TeamsTests
{
    [Fact]
    public void APlayerWithoutATeamGets25JpOnceChoosesATeamOnTheCarouselAndSeesItsTopMembers()
    {
        using (var game = new GameSession())
        {
            // Level 15, 25 JP and no team; the first club house visit adds the 25 JP bonus, so the
            // player holds 25 + 25 = 50.
            object me = LogIn(game, "level", 15, "juicePoints", 25);
            WaitForScene(game, "Casino_NY_the_eight");
            game.Click("City Exit");
            WaitForScene(game, "Club Lobby 001");
            Message(game, "25jp");
            Answer(game, "Ambiguous Button");
            Assert.Equal(50, Get(me, "juicePoints"));

            // The middle tile is the second team by points; dragging the first onto it brings it in.
            // The first team is in the middle; dragging the second onto it brings that one in.
            game.RunUntil(() => Text("Team Rank Text") == "Rank\n1", what: "the first team's rank");
            game.Run(15);
            // The host command "drag A B" drags the tile named A onto the one named B.
            game.host.Run("drag Eagles Sharks");
            game.RunUntil(() => Text("Team Rank Text") == "Rank\n2", what: "the second team's rank");
            // Team data comes from the server: team 1 has 5200 points, the same figure its slot
            // shows in the tournament zoom, and team 4 has rank 4.
            Assert.Equal(5200, TeamGlobalController.Instance.GetTeamData(1).points);
            Assert.Equal(4, TeamGlobalController.Instance.GetTeamData(4).rank);

            // Joining costs 25 JP, so the 50 held drop to 25.
            Join(game, me, 2);
            Assert.Equal(25, Get(me, "juicePoints"));
            Answer(game, "Ambiguous Button");
            // The player is the only member, so the top list shows the player first.
            game.RunUntil(() => Text("Member Name") == "Tester", what: "the top members");
            Assert.Equal("#1", Text("Member Index"));
            Assert.Equal("2", Text("Detailed Team Rank"));

            // A second change in the same visit: the carousel opens at the player's team (the
            // second); dragging the third tile onto the first brings in the fourth.
            game.Click("Choose Team Button");
            game.RunUntil(() => Text("Team Rank Text") == "Rank\n2", what: "the chooser");
            game.Run(15);
            game.host.Run("drag Wolves Sharks");
            game.RunUntil(() => Text("Team Rank Text") == "Rank\n4", what: "the fourth team's rank");
            Join(game, me, 4);
            Answer(game, "Ambiguous Button");
            game.RunUntil(() => GameSession.Find("Choose Team") == null, what: "the new team's details");
            Assert.Equal("4", Text("Detailed Team Rank"));

            game.Click("League Tab");
            game.Run(2);
            // The league tab lists every team with its index, Tigers at #4; choosing Wolves opens
            // its details at rank 3.
            Assert.Equal("#4", GameSession.Find("League Tigers").transform.Find("League Team Index").GetComponent<Text>().text);
            game.Click("League Wolves");
            Assert.Equal("3", Text("Detailed Team Rank"));
            Assert.Equal("0", Text("Detailed Attribute Value"));
            game.Click("Close Teams Button");
            // Twenty steps after closing, the team details must be gone.
            game.Run(20);
            Assert.Null(GameSession.Find("Team Details"));
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void A25JpAlreadyClaimedTooFewJpAndLeavingWithoutATeamAreRefused()
    {
        using (var game = new GameSession())
        {
            // With the bonus already claimed no box shows on arrival, and 10 JP is less than the
            // joining price.
            object me = LogIn(game, "level", 15, "jp25Claimed", true, "juicePoints", 10);
            WaitForScene(game, "Casino_NY_the_eight");
            game.Click("City Exit");
            WaitForScene(game, "Club Lobby 001");
            game.RunUntil(() => Text("Team Rank Text") == "Rank\n1", what: "the chooser");
            Assert.Null(GameSession.Find("Message Blocker"));

            // Closing the chooser without a team is refused.
            game.Click("Close Teams Button");
            Message(game, "must-join");
            Answer(game, "Ambiguous Button");
            game.Click("Join Team Button");
            Message(game, "join-team");
            Answer(game, "Positive Button");
            Message(game, "out-of-jp");
            // The refused join changes nothing on the account: still no team and 10 JP.
            Assert.Equal(0, Get(me, "teamId"));
            Assert.Equal(10, Get(me, "juicePoints"));
        }
    }

    [Fact]
    public void TheTournamentShowsItsCutsceneOnceThenTheBracketsWithEmptySlotsAndTheZoom()
    {
        using (var game = new GameSession())
        {
            // The player is already in team 2, so the club house shows the tournament timer and no
            // chooser.
            object me = LogIn(game, "level", 15, "teamId", 2);
            WaitForScene(game, "Casino_NY_the_eight");
            // GoToLocation goes straight to the club house, not through the city exit.
            Toolbox.scene.GoToLocation(Location.ClubHouse);
            WaitForScene(game, "Club Lobby 001");
            // Text returns null while the timer is absent, hence the null check before StartsWith;
            // the countdown shows zero days.
            game.RunUntil(() => Text("Tournament Timer Text") != null && Text("Tournament Timer Text").StartsWith("0d "), what: "the countdown");

            game.Click("Tournament Timer");
            WaitForScene(game, "Club house 002 - party night");
            // The cutscene may take up to 30 seconds before its skip button shows; by then the
            // flag is set, so the later visit goes straight to the tournament scene.
            game.RunUntil(() => GameSession.Find("Skip Cutscene") != null, seconds: 30, what: "the cutscene's end");
            Assert.True(Toolbox.game.playerData.GetFlag("sawTurneyCutscene"));
            game.Click("Skip Cutscene");
            WaitForScene(game, "Tournament");
            game.RunUntil(() => Text("Tournament Name") == "Daily Cup", what: "the main page");

            game.Click("Enter Tournament Button");
            // Slot 8 holds the player's team 2, slot 0 team 1, and an empty slot shows the "no
            // team" sprite.
            game.RunUntil(() => GameSession.Find("Slot 8") != null && Sprite("Slot 8") == "team2", what: "the brackets");
            Assert.Equal("team1", Sprite("Slot 0"));
            Assert.Equal("no team", Sprite("Slot 1"));
            // Sprite throws for a missing object, so Slot 100 exists but has no sprite.
            Assert.Null(Sprite("Slot 100"));
            game.RunUntil(() => GameSession.Find("Brackets").GetComponent<CanvasGroup>().alpha == 1f, what: "the brackets to fade in");
            // The bottom left quarter pulses and the top left one does not.
            Assert.True(GameSession.Find("Bottom Left Quarter").GetComponent<Pulsating>().enabled);
            Assert.False(GameSession.Find("Top Left Quarter").GetComponent<Pulsating>().enabled);

            // The first click zooms into the quarter and shows each slot's points while the close
            // button is hidden; the second click zooms back out.
            game.Click("Top Left Quarter");
            game.RunUntil(() => GameSession.Find("Slot 0 Points") != null, what: "the zoomed scores");
            Assert.Equal("5200", Text("Slot 0 Points"));
            Assert.Null(GameSession.Find("Close Tournament Button"));
            game.Click("Top Left Quarter");
            game.RunUntil(() => GameSession.Find("Close Tournament Button") != null, what: "the zoom out");

            game.Click("Close Tournament Button");
            WaitForScene(game, "Club Lobby 001");
            game.Run(2);
            game.Click("Tournament Timer");
            // The data is refreshed while the screen loads and no reply comes: the main page
            // opens all the same, without a name and with its way in closed.
            bool refreshed = false;
            // The refresh calls its callback even when no reply comes, so the wait ends while the
            // server is offline.
            game.server.Offline = true;
            Toolbox.tournament.UpdateTournamentData(() => refreshed = true);
            game.RunUntil(() => refreshed, what: "the refresh");
            game.server.Offline = false;
            WaitForScene(game, "Tournament");
            game.RunUntil(() => GameSession.Find("Tournament Main").GetComponent<CanvasGroup>().alpha == 1f, what: "the main page");
            // Without data the name is an empty string and the button cannot be pressed.
            Assert.Equal("", Text("Tournament Name"));
            Assert.False(GameSession.Find("Enter Tournament Button").GetComponent<Button>().interactable);

            // With the data back the way in opens; a refresh with no reply then leaves the slots empty.
            refreshed = false;
            Toolbox.tournament.UpdateTournamentData(() => refreshed = true);
            game.RunUntil(() => refreshed, what: "the data");
            game.Click("Learn More Button");
            game.RunUntil(() => GameSession.Find("Learn More Back Button") != null, what: "learn more");
            game.Click("Learn More Back Button");
            game.RunUntil(() => Text("Tournament Name") == "Daily Cup", what: "the main page again");
            refreshed = false;
            // A failed refresh after data had loaded leaves slot 8 empty: a missing reply clears
            // the brackets instead of keeping the old ones.
            game.server.Offline = true;
            Toolbox.tournament.UpdateTournamentData(() => refreshed = true);
            game.RunUntil(() => refreshed, what: "the second refresh");
            game.server.Offline = false;
            game.Click("Enter Tournament Button");
            game.RunUntil(() => GameSession.Find("Brackets") != null && GameSession.Find("Brackets").GetComponent<CanvasGroup>().alpha == 1f, what: "the empty brackets");
            Assert.Equal("no team", Sprite("Slot 8"));
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void TheProfileShowsThePlayerAndTheAchievementsOfTheInitData()
    {
        using (var game = new GameSession())
        {
            // The pairs given are set after LogIn's defaults, so they take their place.
            object me = LogIn(game, "level", 7, "teamId", 3, "yonies", 420, "juicePoints", 33);
            // The dictionary is the account's own, so writing 12 wins here changes what the server
            // reports at login.
            var counts = (System.Collections.Generic.Dictionary<string, int>)Get(me, "achievementCounts");
            counts["WinGames"] = 12;
            WaitForScene(game, "Casino_NY_the_eight");
            Toolbox.scene.GoToLocation(Location.ClubHouse);
            game.RunUntil(() => GameSession.Find("Open Profile Button") != null, what: "the profile block");
            game.Click("Open Profile Button");
            game.Click("Profile Info Button");
            game.RunUntil(() => Text("Profile Name") == "Display Name: Tester", what: "the profile info");
            Assert.Equal("Level: 7", Text("Profile Level"));
            Assert.Equal("Team Name: " + TeamGlobalController.Instance.GetTeamData(3).name, Text("Profile Team"));
            Assert.Equal("Yonis: 420", Text("Profile Yonies"));
            Assert.Equal("Juice Points: 33", Text("Profile Juice Points"));

            game.Click("Achievements Button");
            // One line per achievement; 12 wins show as 12/50 with 2 of 3 stars, and the second
            // achievement is at 0/3.
            game.RunUntil(() => Text("Achievement Names") == "Winner\nOn a roll", what: "the achievements");
            Assert.Equal("2/3\n0/3", Text("Achievement Stars"));
            Assert.Equal("12/50\n0/3", Text("Achievement Progress"));
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void TheCrowdKeepsOneScenarioNamedFromTheServerOrTheBotNamesAndPlaysItsSequences()
    {
        // Runs twice in fresh sessions: once with the server's names, and once with its bots and
        // other accounts removed so that the BotNames text asset is used.
        foreach (bool fromServer in new[] { true, false })
        {
            using (var game = new GameSession())
            {
                // Reflection reaches the server's private data: its bots, each an array whose
                // first item is a name, and its accounts with their displayName.
                object data = typeof(StandInServer).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.server);
                FieldInfo bots = data.GetType().GetField("bots");
                var accounts = (System.Collections.IEnumerable)data.GetType().GetField("accounts").GetValue(data);
                // With names from the server, the expected list is each bot's first entry plus
                // every account's display name; otherwise it is the lines of BotNames with blank
                // lines dropped.
                string[] expected = fromServer ? ((string[][])bots.GetValue(data)).Select(b => b[0])
                    .Concat(accounts.Cast<object>().Select(a => (string)a.GetType().GetField("displayName").GetValue(a))).ToArray()
                    : Resources.Load<TextAsset>("BotNames").text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                LogIn(game, "level", 15, "teamId", 1);
                WaitForScene(game, "Casino_NY_the_eight");
                if (!fromServer)
                {
                    // Only the last account is kept, the one LogIn added, and no bots.
                    bots.SetValue(data, new string[0][]);
                    var list = (System.Collections.IList)accounts;
                    while (list.Count > 1) list.RemoveAt(0);
                }
                Toolbox.scene.GoToLocation(Location.ClubHouse);
                WaitForScene(game, "Club Lobby 001");
                // Exactly one scenario child of Crowd is active, with two name tags.
                game.RunUntil(() => Bubbles().Length == 2, what: "the name tags");
                Transform crowd = GameSession.Find("Crowd").transform;
                Assert.Equal(1, crowd.Cast<Transform>().Count(t => t.gameObject.activeSelf));
                Assert.All(Bubbles(), name => Assert.Contains(name, expected));

                // The active scenario's first character must have moved after 48 steps, which
                // shows its sequence is playing.
                Character first = crowd.Cast<Transform>().First(t => t.gameObject.activeSelf).GetChild(0).GetComponent<Character>();
                Vector3 start = first.transform.position;
                game.Run(48);
                Assert.NotEqual(start, first.transform.position);
                Assert.Empty(Engine.errors);
            }
        }
    }

    static string[] Bubbles()
    {
        // A bubble counts only when it is active and its Character's grandparent is Crowd, which
        // skips name tags outside the crowd.
        return UnityEngine.Object.FindObjectsOfType<CharacterBubble>().Where(b => b.gameObject.activeInHierarchy && b.GetComponentInParent<Character>() != null
            && b.GetComponentInParent<Character>().transform.parent != null && b.GetComponentInParent<Character>().transform.parent.parent != null
            && b.GetComponentInParent<Character>().transform.parent.parent.name == "Crowd").Select(b => b.displayName.text).ToArray();
    }

    static string Text(string name)
    {
        GameObject go = GameSession.Find(name);
        // Returns null instead of throwing when the object is missing, so waits can poll for it.
        return go == null ? null : go.GetComponent<Text>().text;
    }

    static string Sprite(string name)
    {
        // Throws if the object is missing; returns null only when the Image has no sprite.
        Sprite s = GameSession.Find(name).GetComponent<Image>().sprite;
        return s == null ? null : s.name;
    }

    /// <summary>Sets up a registered player out of the tutorial (with the given account fields) on
    /// the server, and logs in from the login panel.</summary>
    static object LogIn(GameSession game, params object[] fields)
    {
        game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
        object data = typeof(StandInServer).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.server);
        object me = data.GetType().GetMethod("NewAccount").Invoke(data, new object[] { "Tester" });
        // The defaults come first and the caller's pairs after, so a name given twice is set twice
        // and the later value wins.
        object[] all = new object[] { "tutorial", false, "lastBonus", DateTime.UtcNow, "userName", "tester", "password", "secret1" }.Concat(fields).ToArray();
        // The arguments must come in name and value pairs whose values box to each field's type;
        // an unknown name makes GetField return null and the call throw.
        for (int i = 0; i < all.Length; i += 2) me.GetType().GetField((string)all[i]).SetValue(me, all[i + 1]);
        game.host.Run("type Username tester");
        game.host.Run("type Password secret1");
        game.Click("Login Button");
        return me;
    }

    static object Get(object account, string field)
    {
        return account.GetType().GetField(field).GetValue(account);
    }

    /// <summary>Joins the team in the middle of the carousel and waits for its welcome.</summary>
    static void Join(GameSession game, object me, int team)
    {
        // The game runs 15 steps before the join button is clicked.
        game.Run(15);
        game.Click("Join Team Button");
        Message(game, "join-team");
        Answer(game, "Positive Button");
        // The welcome is the localised text followed by a space and the team's name, matched
        // exactly.
        game.RunUntil(() => Text("Message Text") == LanguageManager.Instance.GetTextValue("join-team-succeed") + " " + TeamGlobalController.Instance.GetTeamData(team).name, what: "the welcome to team " + team);
        // teamId is read from the server's account, showing the server stored the join.
        Assert.Equal(team, Get(me, "teamId"));
    }

    static void WaitForScene(GameSession game, string scene)
    {
        // The scene name alone is not enough; loading must also have finished.
        game.RunUntil(() => SceneManager.GetActiveScene().name == scene && !Toolbox.loading.isLoading, what: scene);
    }

    static void Message(GameSession game, string key)
    {
        string text = LanguageManager.Instance.GetTextValue(key);
        game.RunUntil(() => GameSession.Find("Message Blocker") != null && Text("Message Text") == text, what: key);
    }

    static void Answer(GameSession game, string button)
    {
        game.Click(button);
        // Unlike the store tests' Answer, no extra step runs after the box closes.
        game.RunUntil(() => GameSession.Find("Message Blocker") == null, what: "the message to close");
    }
}
