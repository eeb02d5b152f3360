/*
 * Drives the login screen as a player would, through a GameSession whose host types into named
 * fields and clicks named buttons. Start and Restart run frames until the login panel is fully
 * shown; a Restart keeps the server's accounts, so later steps can log in or collide with earlier
 * sign-ups. Expect waits for a message box and closes it, while Refused demands the box already be
 * up with no frames run, proving the client refused by itself. Tests read the outcome from
 * NetworkController, Toolbox.game's persistent and player data, and the server object, which can
 * expire sessions, go offline or report the mailed PIN.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Store;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The login screen's jobs, driven by the host's input: guest, sign-up, name and password with
/// "keep me signed in", Facebook, Google and Game Center, forgot password, and the session.
/// </summary>
public class LoginTests
{
    static bool LoginShown()
    {
        // The alpha must be exactly 1, so a panel still fading in does not yet count as shown.
        return LoginController.instance != null && !LoginController.instance.hidden
            && LoginController.instance.mainPanel.group.alpha == 1f;
    }

    static bool LoggedIn()
    {
        return NetworkController.instance != null && NetworkController.instance.loggedIn;
    }

    static GameSession Start()
    {
        // A new session is started and frames are run until the login panel is up.
        var game = new GameSession();
        game.RunUntil(LoginShown, what: "the login panel");
        return game;
    }

    static void Restart(GameSession game)
    {
        // The same session and server are restarted, so accounts made before the restart still
        // exist.
        game.Restart();
        game.RunUntil(LoginShown, what: "the login panel");
    }

    static void Type(GameSession game, string field, string text)
    {
        // The host command is "type <field> <text>"; an empty text still sends the command, which
        // is how an empty confirmation is entered.
        game.host.Run("type " + field + " " + text);
    }

    static void SignUp(GameSession game, string button, string user, string password, string confirm, string email)
    {
        // All five fields are filled every time, the display name fixed, so each call replaces the
        // previous form's contents before the given button is clicked.
        Type(game, "RegisterUsername", user);
        Type(game, "RegisterPassword", password);
        Type(game, "ConfirmPassword", confirm);
        Type(game, "DisplayName", "Ann");
        Type(game, "Email", email);
        game.Click(button);
    }

    static void LogIn(GameSession game, string user, string password)
    {
        Type(game, "Username", user);
        Type(game, "Password", password);
        game.Click("Login Button");
    }

    /// <summary>The text of the message box on screen, or null.</summary>
    static string Message()
    {
        // Null when no "Message Blocker" exists; otherwise the text of the "Message Text" object.
        return GameSession.Find("Message Blocker") == null ? null : GameSession.Find("Message Text").GetComponent<Text>().text;
    }

    /// <summary>Waits for the message box with the text of that key (or that text) and closes it.</summary>
    static void Expect(GameSession game, string key)
    {
        // When the key has no localized text, the key itself is expected, as with the server's own
        // messages such as "Username already exists".
        string text = LanguageManager.Instance.GetTextValue(key) ?? key;
        game.RunUntil(() => Message() == text, 10f, text);
        // "Ambiguous Button" closes the box so the next step starts with none on screen.
        game.Click("Ambiguous Button");
    }

    /// <summary>The box must be up at once: refused on this side, before any reply could come.</summary>
    static void Refused(GameSession game, string key)
    {
        // No frames run between the click and this check, so a reply from the server could not
        // have produced the box.
        Assert.Equal(LanguageManager.Instance.GetTextValue(key), Message());
        game.Click("Ambiguous Button");
    }

    [Fact]
    public void AGuestStartsPastTheTutorialInTheEightWhereTheClubHouseAsksThemToLogIn()
    {
        using (GameSession game = Start())
        {
            game.Click("Guest Button");
            // The guest lands in Location.The8 once loading has finished, with the tutorial flag
            // already off.
            game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.The8 && !Toolbox.loading.isLoading, what: "the eight");
            Assert.Equal(PersistentData.LoginType.GUEST, Toolbox.game.persistentData.loginType);
            Assert.False(Toolbox.game.playerData.tutorial);

            game.Click("City Exit");
            // Waits for the city's location buttons to be active before the club house is clicked.
            game.RunUntil(() => CityController.instance != null && CityController.instance.cityLocations.activeSelf, what: "the city");
            game.Click("ClubHouse");
            game.RunUntil(() => Message() == LanguageManager.Instance.GetTextValue("guest-team"), what: "guest-team");
            game.Click("Positive Button"); // "back-to-login"
            game.RunUntil(LoginShown, what: "the login panel");
        }
    }

    [Fact]
    public void SignUpRefusesBadFormsAtOnceShowsTheServersCodesAndContinues()
    {
        using (GameSession game = Start())
        {
            // Each form is refused in turn: empty confirmation, mismatched passwords, a one-letter
            // username, a five-letter password, then an email without a dot-suffix; both buttons
            // run the same checks.
            SignUp(game, "Register Button", "ann_1", "secret1", "", "ann@x.org");
            Refused(game, "missing-parameters");
            SignUp(game, "Register Button", "ann_1", "secret1", "secret2", "ann@x.org");
            Refused(game, "passwords-dont-match");
            SignUp(game, "Register Button", "a", "secret1", "secret1", "ann@x.org");
            Refused(game, "invalid-username");
            SignUp(game, "Register Button", "ann_1", "short", "short", "ann@x.org");
            Refused(game, "invalid-password");
            SignUp(game, "Create Account Button", "ann_1", "secret1", "secret1", "ann@x");
            Refused(game, "invalid-email");
            SignUp(game, "Create Account Button", "ann_1", "secret1", "secret2", "ann@x.org");
            Refused(game, "passwords-dont-match");

            SignUp(game, "Register Button", "ann_1", "secret1", "secret1", "ann@x.org");
            // A valid form logs in and stores the username; the login panel is then deactivated.
            game.RunUntil(LoggedIn, what: "the sign-up");
            Assert.Equal("ann_1", Toolbox.game.persistentData.username);
            game.RunUntil(() => !LoginController.instance.mainPanel.gameObject.activeSelf, what: "the login panel to go");

            Restart(game);
            SignUp(game, "Register Button", "ANN_1", "secret1", "secret1", "bob@x.org");
            Expect(game, "Username already exists");
            SignUp(game, "Create Account Button", "bob_2", "secret1", "secret1", "ANN@x.org");
            Expect(game, "Email already in use");
            // Without the init data's patterns, the server's own checks answer.
            InitDataResponse init = Toolbox.game.initData;
            // With the three patterns null, the client no longer checks, so the same bad inputs
            // reach the server, which answers with the same keys and logs nobody in.
            init.usernameRegex = init.passwordRegex = init.emailRegex = null;
            SignUp(game, "Register Button", "a", "secret1", "secret1", "bob@x.org");
            Expect(game, "invalid-username");
            SignUp(game, "Create Account Button", "bob_2", "short", "short", "bob@x.org");
            Expect(game, "invalid-password");
            SignUp(game, "Register Button", "bob_2", "secret1", "secret1", "bob@x");
            Expect(game, "invalid-email");
            Assert.False(LoggedIn());
        }
    }

    [Fact]
    public void AWrongPasswordIsRefusedAndKeepMeSignedInLogsInOnceAtTheNextStart()
    {
        using (GameSession game = Start())
        {
            SignUp(game, "Register Button", "ann_1", "secret1", "secret1", "ann@x.org");
            game.RunUntil(LoggedIn, what: "the sign-up");
            Restart(game);

            // A wrong password is answered with "failed-to-match" and leaves the player logged
            // out.
            LogIn(game, "ann_1", "secret9");
            Expect(game, "failed-to-match");
            Assert.False(LoggedIn());
            // With "Keep Signed In" on, a successful login stores the password in persistent data.
            game.Click("Keep Signed In");
            LogIn(game, "ann_1", "secret1");
            game.RunUntil(LoggedIn, what: "the login");
            Assert.Equal("secret1", Toolbox.game.persistentData.password);

            // The plain game.Restart is used because no login panel is expected: the stored
            // credentials log in by themselves.
            game.Restart();
            game.RunUntil(() => Toolbox.game != null);
            int logins = 0;
            // The handler is attached as soon as Toolbox.game exists, so every player-data update
            // of the automatic login is counted; after 48 more frames exactly one must have come.
            Toolbox.game.onPlayerDataUpdated += () => logins++;
            game.RunUntil(LoggedIn, what: "the login by itself");
            game.Run(48);
            Assert.Equal("Ann", Toolbox.game.playerData.displayName);
            Assert.Equal(1, logins);
        }
    }

    [Fact]
    public void FacebookAndGoogleSignInThroughTheirStandInsAndGameCenterIsNotHere()
    {
        using (GameSession game = Start())
        {
            // Called directly rather than clicked; off iOS it answers with the "not-ios" box.
            LoginController.instance.LoginThroughtGamecenter(); // its button is hidden off iOS
            Expect(game, "not-ios");

            game.Click("Facebook Button");
            game.RunUntil(LoggedIn, what: "the Facebook login");
            Assert.Equal(PersistentData.LoginType.FACEBOOK, Toolbox.game.persistentData.loginType);

            // Committed before the restart so the next start reads STANDARD and shows the login
            // panel for the Google button.
            Toolbox.game.persistentData.loginType = PersistentData.LoginType.STANDARD; // as a logout leaves it
            Toolbox.game.persistentData.Commit();
            Restart(game);
            game.Click("Google Button");
            game.RunUntil(LoggedIn, what: "the Google login");
            Assert.Equal(PersistentData.LoginType.GOOGLEPLUS, Toolbox.game.persistentData.loginType);
        }
    }

    [Fact]
    public void AForgottenPasswordIsReplacedWithTheMailedPin()
    {
        using (GameSession game = Start())
        {
            SignUp(game, "Register Button", "ann_1", "secret1", "secret1", "ann@x.org");
            game.RunUntil(LoggedIn, what: "the sign-up");
            Restart(game);

            game.Click("Forgot Password Button");
            // An email with no account behind it is answered with "no-user-found".
            Type(game, "ForgotEmail", "bob@x.org");
            game.Click("Send Email Button");
            Expect(game, "no-user-found");

            // Step 2 is the PIN form, shown only once the email is accepted.
            Func<bool> step2 = () => GameSession.Find("Forgot Step 2") != null;
            game.Click("Forgot Password Button");
            Type(game, "ForgotEmail", "ann@x.org");
            game.Click("Send Email Button");
            game.RunUntil(step2, what: "step 2");
            // The PIN goes to the account's mail, not back to whoever asked for it.
            Assert.Equal("", GameSession.Find("Pin").GetComponent<InputField>().text);
            string pin = game.server.MailedPin("ann@x.org").ToString();
            // A PIN one above the mailed one, wrapped to four digits: mailed 1234 gives 1235,
            // mailed 9999 gives 0; either way it differs and is refused as "invalid-pin".
            Type(game, "Pin", ((int.Parse(pin) + 1) % 10000).ToString());
            Type(game, "NewPassword", "secret2");
            Type(game, "ConfirmNewPassword", "secret2");
            game.Click("Change Password Button");
            Expect(game, "invalid-pin");

            // After expiry even the right PIN is refused with "pin-expired".
            game.server.Expire();
            Type(game, "Pin", pin);
            game.Click("Change Password Button");
            Expect(game, "pin-expired");

            game.Click("Forgot Password Button");
            Type(game, "ForgotEmail", "ann@x.org");
            game.Click("Send Email Button");
            game.RunUntil(step2, what: "step 2");
            // A new request mails a fresh PIN, which changes the password, and the new password
            // then logs in.
            Type(game, "Pin", game.server.MailedPin("ann@x.org").ToString());
            Type(game, "NewPassword", "secret2");
            Type(game, "ConfirmNewPassword", "secret2");
            game.Click("Change Password Button");
            Expect(game, "password-changed");

            LogIn(game, "ann_1", "secret2");
            game.RunUntil(LoggedIn, what: "the login");
        }
    }

    [Fact]
    public void AnExpiredSessionIsRenewedAndTheCallRetried()
    {
        using (GameSession game = Start())
        {
            // After a sign-up the renewal logs in: the sign-up sent again would be refused.
            SignUp(game, "Register Button", "ann_1", "secret1", "secret1", "ann@x.org");
            game.RunUntil(LoggedIn, what: "the sign-up");
            // The session is expired after a sign-up; GetUserData must still answer ALL_FINE
            // through a renewal.
            game.server.Expire();
            PlayerDataResponse reply = null;
            NetworkController.instance.GetUserData(res => reply = res);
            game.RunUntil(() => reply != null, what: "the reply after the sign-up");
            Assert.Equal(ErrorType.ALL_FINE, reply.error);

            Restart(game);
            game.Click("Guest Button");
            game.RunUntil(LoggedIn, what: "the guest login");
            // The guest's token is kept to show that the renewal issued a new one.
            string token = NetworkController.instance.token;

            game.server.Expire();
            reply = null;
            NetworkController.instance.GetUserData(res => reply = res);
            game.RunUntil(() => reply != null, what: "the reply");
            Assert.Equal(ErrorType.ALL_FINE, reply.error);
            Assert.NotEqual(token, NetworkController.instance.token);

            // A server that keeps refusing the renewed session: after three renewals the call fails.
            reply = null;
            game.server.Expire();
            NetworkController.instance.GetUserData(res => reply = res);
            // The condition expires the session again on every frame it is polled, so each renewed
            // session is refused too; the call finally fails with RESULT and code 350.
            game.RunUntil(() => { game.server.Expire(); return reply != null; }, what: "the refusal");
            Assert.Equal(ErrorType.RESULT, reply.error);
            Assert.Equal(350, reply.errorCode);

            // A server that does not answer: the call times out and the next one goes out.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                // A one-second timeout with the API base pointed at the silent port makes
                // GetUserData end in TIMED_OUT.
                NetworkController.instance.timeout = 1f;
                WWW.apiBaseUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
                reply = null;
                NetworkController.instance.GetUserData(res => reply = res);
                game.RunUntil(() => reply != null, 10f, "the timeout");
                Assert.Equal(ErrorType.TIMED_OUT, reply.error);
            }
            finally
            {
                // Restored in finally so the next call, and any later step, goes to the real
                // server even if an assertion above failed.
                WWW.apiBaseUrl = game.server.ApiUrl;
                silent.Stop();
            }
            reply = null;
            NetworkController.instance.GetUserData(res => reply = res);
            game.RunUntil(() => reply != null, what: "the next reply");
            Assert.Equal(ErrorType.ALL_FINE, reply.error);
        }
    }

    [Fact]
    public void FiveFailedConnectionChecksOfferATryAgainThatStartsTheGameAnew()
    {
        using (GameSession game = Start())
        {
            GameController first = GameController.Instance;
            // With the server offline the connection checks fail until the "Try Again Button"
            // appears.
            game.server.Offline = true;
            game.RunUntil(() => GameSession.Find("Try Again Button") != null, what: "the connection error");

            game.server.Offline = false;
            game.Click("Try Again Button");
            // A new start means a different GameController instance and the login panel shown
            // again.
            game.RunUntil(() => GameController.Instance != first && LoginShown(), what: "a new start");
        }
    }
}
