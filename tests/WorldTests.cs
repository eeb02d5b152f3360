/*
 * End-to-end tests of moving around the world after login, each driving its own GameSession inside
 * a using block. LogIn must come first: it waits for the login panel, creates an account "Tester"
 * inside the server's private data through reflection, writes the requested fields, and logs in as
 * a guest or with a username and password. The returned account object stays live, so Get and Set
 * read and change the server's copy while the client keeps its own playerData. The remaining
 * helpers wait on scene names and on UI objects found by name, and each test then compares the
 * server account, the client data and the active scene.
 */
using System;
using System.Collections;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using Loaded8sServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Moving around the world after login: venues and their locks, flights, the daily bonus, the
/// level-up notice and the team push. The players are set up on the server stand-in as a server
/// would hold them (out of the tutorial, with a level, yonies and flags).
/// </summary>
public class WorldTests
{
    /// <summary>
    /// With lastBonus set to now there is no daily bonus popup, so the player lands in the casino
    /// named by lastCasino "The8" and can leave for the city right away.
    /// </summary>
    [Fact]
    public void VenuesAreEnteredFromTheCityAndLeftBackToTheCityAndTheLastCasino()
    {
        using (var game = new GameSession())
        {
            object me = LogIn(game, "lastBonus", DateTime.UtcNow);
            WaitForScene(game, "Casino_NY_the_eight");
            Assert.Equal("The8", Get(me, "lastCasino"));

            game.Click("City Exit");
            WaitForCity(game, "NY001");
            Assert.Equal("City", Get(me, "currentLocation"));

            int loads = 0;
            // The load counter is attached only after reaching the city, so it counts loads from
            // the venue click onward; the extra 30 frames give a repeated load time to show up.
            SceneManager.sceneLoaded += (scene, mode) => loads++;
            game.Click("BannanaKabanna");
            WaitForScene(game, "Banana Cabana");
            // Waits for the client to record the new location before checking that the server
            // moved lastCasino.
            game.RunUntil(() => Toolbox.game.playerData.currentLocation == Location.BannanaKabanna, what: "UpdateLocation");
            Assert.Equal("BannanaKabanna", Get(me, "lastCasino"));
            game.Run(30);
            Assert.Equal(1, loads);

            // Returning to the casino from the city goes to the last venue visited, Banana Cabana,
            // not to the first casino.
            GameController.Instance.uiController.ReturnToCity();
            WaitForCity(game, "NY001");
            GameController.Instance.uiController.ReturnToCasino();
            WaitForScene(game, "Banana Cabana");
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void LockedVenuesGiveTheirMessagesAndStayShut()
    {
        using (var game = new GameSession())
        {
            LogIn(game, "lastBonus", DateTime.UtcNow);
            WaitForScene(game, "Casino_NY_the_eight");
            game.Click("City Exit");
            WaitForCity(game, "NY001");

            // Each locked venue shows its own reason; "Ambiguous Button" dismisses the message
            // before the next click.
            Assert.Equal("Bar unlocks at level 5", ClickForMessage(game, "Legacy"));
            game.Click("Ambiguous Button");
            Assert.Equal("Coming soon!", ClickForMessage(game, "Mustang"));
            game.Click("Ambiguous Button");
            Assert.Equal("Join a team to play here.", ClickForMessage(game, "ClubHouse"));
            game.Run(30);
            // After all three refusals and 30 more frames the player is still in the city scene.
            Assert.Equal("NY001", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void ATicketFliesThePlayerToTheNewCityAndChargesIt()
    {
        using (var game = new GameSession())
        {
            object me = LogIn(game, "level", 3, "lastBonus", DateTime.UtcNow);
            GoToAirport(game);
            // At level 3 the airport lists Miami at a fare of 300.
            Assert.Equal("300", GameSession.Find("Miami Cost").GetComponent<Text>().text);

            Assert.Equal("Do you want to buy a ticket to this city?", ClickForMessage(game, "Miami"));
            game.Click("Positive Button");
            WaitForCity(game, "Miam001");
            Assert.Equal("Miami", Get(me, "currentCity"));
            // The fare is charged on the server account and on the client alike, leaving 700 on
            // both.
            Assert.Equal(700, Get(me, "yonies"));
            Assert.Equal(City.Miami, Toolbox.game.playerData.currentCity);
            Assert.Equal(700, Toolbox.game.playerData.myYonies);
        }
    }

    [Fact]
    public void ATicketRefusedHereOrByTheServerLeavesThePlayerAtTheAirport()
    {
        using (var game = new GameSession())
        {
            object me = LogIn(game, "level", 3, "lastBonus", DateTime.UtcNow);
            GoToAirport(game);
            // San Jose is refused for level 3 before any purchase is offered.
            Assert.Equal("Your level is too low to fly to this city.", ClickForMessage(game, "SanJose"));
            game.Click("Ambiguous Button");

            // Only the server's account is lowered, to 100, below the 300 fare; the flight must
            // fail, leaving the player at the airport in NewYork with 100 yonies.
            Set(me, "yonies", 100);
            ClickForMessage(game, "Miami");
            game.Click("Positive Button");
            game.RunUntil(() => Message() == "You don't have enough yonies.", what: "the refusal, not " + Message());
            game.Run(100);
            Assert.Equal("Airport_001", SceneManager.GetActiveScene().name);
            Assert.Equal("NewYork", Get(me, "currentCity"));
            Assert.Equal(100, Get(me, "yonies"));
        }
    }

    [Fact]
    public void AnEligiblePlayerGetsTheDailyBonusOnTopOfTheCity()
    {
        using (var game = new GameSession())
        {
            // No lastBonus is set here, so the account is eligible for the daily bonus.
            object me = LogIn(game);
            WaitForScene(game, "Casino_NY_the_eight");
            game.Click("City Exit");
            game.RunUntil(() => GameSession.Find("Daily Bonus Text") != null, what: "the daily bonus");
            Assert.Equal("NY001", SceneManager.GetActiveScene().name);
            // The bonus is paid into both the server and the client totals, and the client's
            // eligibility flag is cleared.
            Assert.Equal(1220, Get(me, "yonies"));
            Assert.Equal(1220, Toolbox.game.playerData.myYonies);
            Assert.False(Toolbox.game.playerData.eligableForBonus);
            game.Click("Daily Bonus OK");
            Assert.Null(GameSession.Find("Daily Bonus Text"));
        }
    }

    [Fact]
    public void ALevelUpIsShownByThePopupAndClearedOnTheServerAndTheCityShowsItOnlyWhileTheFlagIsSet()
    {
        using (var game = new GameSession())
        {
            object me = LogIn(game, "level", 4, "levelUp", true);
            WaitForScene(game, "Casino_NY_the_eight");
            // The casino's popup counts as shown only once its CanvasGroup has fully faded in.
            game.RunUntil(() => GameSession.Find("Level Up Popup Panel") != null && GameSession.Find("Level Up Popup Panel").GetComponent<CanvasGroup>().alpha == 1f, what: "the level-up popup");
            Assert.Equal("4", GameSession.Find("Level Up Popup Level").GetComponent<Text>().text);
            // Both the server flag and the client flag must clear, so the city visited next shows
            // no notice of its own.
            game.RunUntil(() => !(bool)Get(me, "levelUp") && !Toolbox.game.playerData.levelUp, what: "ResetLevelUp");
            game.Click("City Exit");
            WaitForCity(game, "NY001");
            Assert.Null(GameSession.Find("Level Up"));

            // A flag still set when the city starts (data just arrived) brings the city's own notice.
            Set(me, "levelUp", true);
            // Both copies of the flag are set, so the city sees it on start.
            Toolbox.game.playerData.levelUp = true;
            GameController.Instance.uiController.ReturnToCity();
            game.RunUntil(() => GameSession.Find("Level Up") != null, what: "the city's notice");
            Assert.Equal("4", GameSession.Find("Level Up Text").GetComponent<Text>().text);
            game.RunUntil(() => !(bool)Get(me, "levelUp"), what: "ResetLevelUp");
            // The city's level-up notice is not accompanied by the daily bonus text.
            Assert.Null(GameSession.Find("Daily Bonus Text"));
            game.Click("Level Up OK");
            Assert.Null(GameSession.Find("Level Up"));
        }
    }

    [Fact]
    public void ARegisteredPlayerOfLevel15WithoutATeamIsSentToTheClubHouseButAGuestIsNot()
    {
        using (var game = new GameSession())
        {
            LogIn(game, "level", 15, "lastBonus", DateTime.UtcNow);
            WaitForScene(game, "Casino_NY_the_eight");
            game.Click("City Exit");
            // Level 15, registered and without a team sends the player to the club lobby instead
            // of the city.
            WaitForScene(game, "Club Lobby 001");

        }
        using (var game = new GameSession())
        {
            // The same account signed in as a guest stays in the city, even 30 frames after
            // arriving.
            LogIn(game, true, "level", 15, "lastBonus", DateTime.UtcNow);
            WaitForScene(game, "Casino_NY_the_eight");
            game.Click("City Exit");
            WaitForCity(game, "NY001");
            game.Run(30);
            Assert.Equal("NY001", SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Logs in as a registered player, not a guest.
    /// </summary>
    static object LogIn(GameSession game, params object[] fields)
    {
        return LogIn(game, false, fields);
    }

    /// <summary>Sets up a player who has left the tutorial (with the given account fields) on the
    /// server, and logs in from the login panel as that guest or registered player.</summary>
    static object LogIn(GameSession game, bool guest, params object[] fields)
    {
        // The login panel must be fully shown before the account is created and the buttons are
        // clicked.
        game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
        object data = typeof(StandInServer).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.server);
        object me = data.GetType().GetMethod("NewAccount").Invoke(data, new object[] { "Tester" });
        Set(me, "tutorial", false);
        // fields alternate field name and value; an odd count throws on the last name, because its
        // value index is past the end.
        for (int i = 0; i < fields.Length; i += 2) Set(me, (string)fields[i], fields[i + 1]);
        if (guest)
        {
            ((IDictionary)data.GetType().GetField("signIns").GetValue(data))["guest:" + SystemInfo.deviceUniqueIdentifier] = me;
            game.Click("Guest Button");
        }
        else
        {
            Set(me, "userName", "tester");
            Set(me, "password", "secret1");
            // The stored credentials and the typed ones must match for the login to succeed.
            game.host.Run("type Username tester");
            game.host.Run("type Password secret1");
            game.Click("Login Button");
        }
        return me;
    }

    /// <summary>
    /// Expects a player just logged in to the casino, and walks casino, city, airport.
    /// </summary>
    static void GoToAirport(GameSession game)
    {
        WaitForScene(game, "Casino_NY_the_eight");
        game.Click("City Exit");
        WaitForCity(game, "NY001");
        game.Click("AirPort");
        WaitForScene(game, "Airport_001");
        // The airport scene can be active before its flight map exists, so the wait continues
        // until the Miami entry is present.
        game.RunUntil(() => GameSession.Find("Miami") != null, what: "the flight map");
    }

    static void WaitForScene(GameSession game, string scene)
    {
        // The scene name alone is not enough; loading must also have finished before the scene
        // counts as reached.
        game.RunUntil(() => SceneManager.GetActiveScene().name == scene && !Toolbox.loading.isLoading, what: scene);
    }

    static void WaitForCity(GameSession game, string scene)
    {
        WaitForScene(game, scene);
        // The city counts as started only once its controller exists and its locations are active.
        game.RunUntil(() => CityController.instance != null && CityController.instance.cityLocations.activeSelf, what: "the city's start");
    }

    static string Message()
    {
        // Returns null while no message is up, and otherwise the message's text.
        GameObject blocker = GameSession.Find("Message Blocker");
        return blocker == null ? null : GameSession.Find("Message Text").GetComponent<Text>().text;
    }

    /// <summary>
    /// Clicks the named object and waits until a message appears, then returns its text.
    /// </summary>
    static string ClickForMessage(GameSession game, string name)
    {
        game.Click(name);
        game.RunUntil(() => Message() != null, what: "a message");
        return Message();
    }

    /// <summary>
    /// Reads a public instance field by name; an unknown name makes GetField return null, so the
    /// call throws.
    /// </summary>
    static object Get(object account, string field)
    {
        return account.GetType().GetField(field).GetValue(account);
    }

    /// <summary>
    /// Writes a public instance field by name, and the value must match the field's type.
    /// </summary>
    static void Set(object account, string field, object value)
    {
        account.GetType().GetField(field).SetValue(account, value);
    }
}
