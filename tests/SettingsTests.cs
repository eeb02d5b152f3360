/*
 * Runs the game through GameSession to check the settings panels, logout, the reset after a
 * connection error, the language choice, message boxes and the first-run warnings. Each test opens
 * a session in a using block, waits on on-screen state with RunUntil and clicks objects found by
 * name. The helpers set the usual order: wait for the login, switch the global UI on, then click
 * through the panels. Values meant to persist are read again after game.Restart. Effects that show
 * only as console lines, such as opened links and played movies, are read through CaptureLog.
 */
using System;
using System.IO;
using Com.SelteTro.Loaded8s;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, logout and reset, language, message boxes and the first-run warnings.</summary>
public class SettingsTests
{
    /// <summary>
    /// The login counts as shown only when the controller exists, is not hidden and its main panel
    /// has fully faded in; a panel at alpha below 1 is still being waited for.
    /// </summary>
    static bool LoginShown()
    {
        return LoginController.instance != null && !LoginController.instance.hidden
            && LoginController.instance.mainPanel.group.alpha == 1f;
    }

    /// <summary>
    /// Throws if the object or its Text is missing, so callers use it only once the object is known
    /// to be on screen.
    /// </summary>
    static string Text(string name) { return GameSession.Find(name).GetComponent<Text>().text; }

    static bool Shown(string name)
    {
        GameObject go = GameSession.Find(name);
        // Returns false for a missing object, but throws if the object exists without a
        // CanvasGroup.
        return go != null && go.GetComponent<CanvasGroup>().alpha == 1f;
    }

    /// <summary>Clicks the object as soon as it is on screen and takes clicks.</summary>
    static void ClickWhenReady(GameSession game, string name)
    {
        // The click is tried again on each pass of RunUntil, so the wait ends only once a click
        // has gone through; it gives up after 10 seconds, with the object's name as the
        // description of the wait.
        game.RunUntil(() => GameSession.Find(name) != null && PointerInput.Click(GameSession.Find(name)), 10f, name);
    }

    /// <summary>The login, then the quick block as a location scene shows it, and its settings button.</summary>
    static void OpenSettings(GameSession game)
    {
        game.RunUntil(LoginShown, what: "the login panel");
        // The global UI is switched on directly, as a location scene would do, so that the
        // Settings Button exists while the login is still showing.
        Toolbox.globalUI.ChangeUIStatus(UIStatus.ON);
        ClickWhenReady(game, "Settings Button");
        game.RunUntil(() => Shown("Settings Main"), what: "the settings");
    }

    /// <summary>A returning player signs in from the login panel and lands in The 8.</summary>
    static void SignInToTheEight(GameSession game)
    {
        // The host command "type <field> <text>" fills a named input field; these credentials must
        // match an account the server holds.
        game.host.Run("type Username veteran");
        game.host.Run("type Password secret1");
        game.Click("Login Button");
        // Reaching The8 is the sign that the sign-in succeeded.
        game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.The8, what: "The 8");
    }

    static string CaptureLog(Action run)
    {
        // Console.Out is restored in finally, so a failing run does not leave later output going
        // into the StringWriter; the result is everything written during run.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { run(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    [Fact]
    public void SoundAndMusicSwitchTheMixersAndLabelsAndHoldAtTheNextStart()
    {
        using (var game = new GameSession())
        {
            OpenSettings(game);
            ClickWhenReady(game, "Sound Button");
            Assert.Equal("Off", Text("Sound State"));
            // After the mute toggle the music mute label reads On; one click on the music button
            // then turns both that label and the music state to Off.
            ClickWhenReady(game, "Mute Toggle Button");
            Assert.Equal("On", Text("Mute Music State"));
            ClickWhenReady(game, "Mute Music Button");
            Assert.Equal("Off", Text("Mute Music State"));
            Assert.Equal("Off", Text("Music State"));
            // Off states are drawn in red; the sound state is checked for green once it is on
            // again.
            Assert.Equal(Color.red, GameSession.Find("Mute Sound State").GetComponent<Text>().color);
            ClickWhenReady(game, "Close Settings Button");

            // Restarting shows that sound and music are kept in PersistentData, not only in the
            // open panel.
            game.Restart();
            OpenSettings(game);
            Assert.False(PersistentData.instance.sound);
            Assert.False(PersistentData.instance.music);
            Assert.Equal("Off", Text("Sound State"));
            float volume;
            // GetFloat returns false when the mixer has no exposed parameter named Volume, so the
            // assert also checks that the parameter exists; music off reads -80, and sound back on
            // reads 0.
            Assert.True(SettingsController.instance.musicMixer.GetFloat("Volume", out volume));
            Assert.Equal(-80f, volume);
            ClickWhenReady(game, "Sound Button");
            Assert.True(SettingsController.instance.soundEffectMixer.GetFloat("Volume", out volume));
            Assert.Equal(0f, volume);
            Assert.Equal(Color.green, GameSession.Find("Sound State").GetComponent<Text>().color);
        }
    }

    [Fact]
    public void PanelsOpenAndCloseAndTheLinksAndMoviesAreOpened()
    {
        using (var game = new GameSession())
        {
            OpenSettings(game);
            // Every click runs while Console.Out is captured, because the movie plays and the
            // opened links show only as console lines.
            string log = CaptureLog(() => {
                ClickWhenReady(game, "Video Button");
                // Opening the video panel removes the main panel from the scene instead of fading
                // it, hence the null check.
                game.RunUntil(() => Shown("Settings Video") && GameSession.Find("Settings Main") == null, what: "the video panel");
                ClickWhenReady(game, "Background Story Button");
                ClickWhenReady(game, "Theater Button");
                ClickWhenReady(game, "Video Back Button");
                ClickWhenReady(game, "About Us Button");
                ClickWhenReady(game, "Terms Button");
                ClickWhenReady(game, "Privacy Button");
                ClickWhenReady(game, "Website Button");
                ClickWhenReady(game, "Credits Button");
                game.RunUntil(() => Shown("Settings Credits"), what: "the credits");
                ClickWhenReady(game, "Credits Back Button");
                ClickWhenReady(game, "About Us Back Button");
                game.RunUntil(() => Shown("Settings Main"), what: "the main panel");
            });
            // Splitting on the exact line and subtracting one counts its occurrences: two plays
            // give three pieces.
            Assert.Equal(2, log.Split(new[] { "Handheld.PlayFullScreenMovie: turtle.mp4" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Application.OpenURL: https://www.studio.example/terms-of-service", log);
            Assert.Contains("Application.OpenURL: https://www.studio.example/copy-of-terms-of-service", log);
            // Carriage returns are removed first, so the check for the site root followed by a
            // line end works whichever newline the console writes.
            Assert.Contains("Application.OpenURL: https://www.studio.example/\n", log.Replace("\r", ""));

            // The location changes as soon as the legacy tutorial button is clicked, while the
            // settings panels close later and need a wait.
            ClickWhenReady(game, "Legacy Tutorial Button");
            Assert.Equal(Location.TutorialLegacy, Toolbox.scene.currentLocation.location);
            game.RunUntil(() => GameSession.Find("Settings Panels") == null, what: "the settings to close");
        }
    }

    [Fact]
    public void LogoutSignsOutOfFacebookForgetsThePasswordAndStartsAgainAtTheLogin()
    {
        using (var game = new GameSession())
        {
            game.RunUntil(LoginShown, what: "the login panel");
            ClickWhenReady(game, "Facebook Button");
            game.RunUntil(() => PersistentData.instance.loginType == PersistentData.LoginType.FACEBOOK, what: "the Facebook login");
            Assert.True(Facebook.Unity.FB.IsLoggedIn);
            // A password is set by hand so that its clearing by the logout can be seen.
            PersistentData.instance.password = "kept";
            // The first controller and Services object are kept to prove that the reset replaced
            // them.
            IGameController first = Toolbox.game;
            GameObject firstServices = GameSession.Find("Services");

            Toolbox.globalUI.ChangeUIStatus(UIStatus.ON);
            ClickWhenReady(game, "Settings Button");
            ClickWhenReady(game, "Logout Button");
            Assert.Equal("Do you want to log out?", Text("Message Text"));
            // In this box the negative button is the one that logs out.
            ClickWhenReady(game, "Negative Button");

            // Toolbox.game is compared with the first controller so the wait ends only after the
            // reset, not on the old login that was already showing.
            game.RunUntil(() => Toolbox.game != null && Toolbox.game != first && LoginShown(), what: "the login after the reset");
            Assert.False(Facebook.Unity.FB.IsLoggedIn);
            Assert.Equal(PersistentData.LoginType.STANDARD, PersistentData.instance.loginType);
            Assert.Null(PersistentData.instance.password);
            // Unity's overloaded == makes a destroyed object equal null, so this checks that the
            // old Services object was destroyed; Assert.Null does not use that operator and would
            // fail.
            Assert.True(firstServices == null);
            // Exactly one GameController after the reset: the old one is gone and none was added
            // twice.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameController>());
            Assert.NotNull(Toolbox.message);
            Assert.NotNull(SettingsController.instance);
            // Signing in again shows the rebuilt game is usable.
            SignInToTheEight(game);
        }
    }

    [Fact]
    public void TryAgainAfterAConnectionErrorResetsTheGame()
    {
        using (var game = new GameSession(false))
        {
            // With the server offline, the restarted game cannot get its init data and shows the
            // connection error.
            game.server.Offline = true;
            game.Restart();
            game.RunUntil(() => Shown("Connection Error"), what: "the connection error");
            IGameController first = Toolbox.game;
            game.server.Offline = false;
            ClickWhenReady(game, "Try Again Button");
            game.RunUntil(() => Toolbox.game != null && Toolbox.game != first && LoginShown(), what: "the login after the reset");
            // The server is back by the time of Try Again, so the new controller has its init
            // data.
            Assert.True(Toolbox.game.initDataRetreived);
            SignInToTheEight(game);
        }
    }

    [Fact]
    public void TheChosenLanguageChangesTheTextsAndHoldsAtTheNextStart()
    {
        using (var game = new GameSession())
        {
            OpenSettings(game);
            ClickWhenReady(game, "Languages Button");
            ClickWhenReady(game, "Spanish");
            // The language button shows the language's own name and its flag sprite.
            LanguageButton spanish = GameSession.Find("Spanish").GetComponent<LanguageButton>();
            Assert.Equal("Español", spanish.textObj.text);
            Assert.Equal("flag_es", spanish.flag.sprite.name);
            ClickWhenReady(game, "Languages Back Button");
            game.RunUntil(() => Shown("Settings Main"), what: "the main panel");
            // The main panel's labels now come from the Spanish texts, and the choice is stored as
            // "es".
            Assert.Equal("Activado", Text("Sound State"));
            Assert.Equal("es", PersistentData.instance.language);

            // After the restart the stored language is used from the start, so the OK box's text
            // for the key "ok" is the Spanish one.
            game.Restart();
            game.RunUntil(LoginShown, what: "the login panel");
            Toolbox.message.OK("ok");
            Assert.Equal("Aceptar", Text("Message Text"));
        }
    }

    [Fact]
    public void MessageBoxesShowTheTextAndButtonsAskedForAndEachButtonRunsItsCallbackAndCloses()
    {
        using (var game = new GameSession())
        {
            game.RunUntil(LoginShown, what: "the login panel");
            string clicked = null;
            // YesNo looks up its text by key, so "leave" shows as the logout question; a yes/no
            // box has no third button.
            Toolbox.message.YesNo("leave", () => clicked = "yes", () => clicked = "no");
            Assert.Equal("Do you want to log out?", Text("Message Text"));
            Assert.Equal("Yes", Text("Positive Button Label"));
            Assert.Equal("No", Text("Negative Button Label"));
            Assert.Null(GameSession.Find("Ambiguous Button"));
            ClickWhenReady(game, "Negative Button");
            Assert.Equal("no", clicked);
            Assert.Null(GameSession.Find("Message Blocker"));

            // Text that is not a key is shown as given; the third callback belongs to the
            // Ambiguous Button.
            MessageController.FullMessageDialog("Not a key", "yes", "no", "ok", () => clicked = "+", () => clicked = "-", () => clicked = "?");
            Assert.Equal("Not a key", Text("Message Text"));
            ClickWhenReady(game, "Ambiguous Button");
            Assert.Equal("?", clicked);
            // Each button runs its callback and closes the box, which removes the blocker.
            Assert.Null(GameSession.Find("Message Blocker"));

            // A box without buttons closes on a click beside it; a box with buttons does not.
            Toolbox.message.FullMessage("ok", null, null, null, null, null, null);
            ClickWhenReady(game, "Message Blocker");
            Assert.Null(GameSession.Find("Message Blocker"));
            // The OK box's single button is the Ambiguous Button, since clicking that runs its
            // callback.
            MessageController.OKBox("ok", () => clicked = "ok");
            ClickWhenReady(game, "Message Blocker");
            // The blocker is still there, because this box has a button.
            Assert.NotNull(GameSession.Find("Message Blocker"));
            ClickWhenReady(game, "Ambiguous Button");
            Assert.Equal("ok", clicked);
        }
    }

    [Fact]
    public void WarningsShowTwoPanelsThenTheMovieThenTheLegacyTutorial()
    {
        using (var game = new GameSession())
        {
            game.RunUntil(LoginShown, what: "the login panel");
            string log = CaptureLog(() => {
                // The first warning replaces the login panel, the second follows after a wait
                // without a click, and one click on Warnings leads to the movie and then to the
                // legacy tutorial.
                LoginController.instance.warnings.ShowWarnings();
                game.RunUntil(() => Shown("First Warning"), what: "the first warning");
                Assert.Null(GameSession.Find("Login Panel"));
                game.RunUntil(() => Shown("Second Warning"), what: "the second warning, after the wait");
                Assert.Null(GameSession.Find("First Warning"));
                ClickWhenReady(game, "Warnings");
                game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.TutorialLegacy, what: "the legacy tutorial");
            });
            Assert.Contains("Handheld.PlayFullScreenMovie: turtle.mp4", log);
        }
    }
}
