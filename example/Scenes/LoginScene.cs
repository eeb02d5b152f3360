// Builds the "Login" scene: the city scene that starts as login (CityController with its
// LoginController), the login handlers, the sign-in, sign-up and forgot-password UI, and the
// warnings shown before the tutorial movie. Input fields have one-word names, so that
// `type NAME TEXT` reaches them.
using System.Reflection;
using Com.SelteTro.Loaded8s;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Example.Scenes
{
    /// <summary>
    /// Creates every object of the Login scene in code. The public Build method is the entry point,
    /// and the two private builders and SetSerialized serve it.
    /// </summary>
    public static class LoginScene
    {
        /// <summary>
        /// Builds in this order: camera, event system, music, canvas with the forms, login scripts,
        /// city, forgot-password panel, and last the button listeners. The order matters because
        /// each step needs references to objects made by the earlier steps.
        /// </summary>
        public static void Build()
        {
            GameObject camera = Example.Build.Object("Main Camera");
            camera.tag = "MainCamera";
            Example.Build.Add<Camera>(camera);
            // The blur components sit on the camera beside the Camera component, so that they act
            // on what this camera renders.
            Example.Build.Add<BlurOptimized>(camera);
            Example.Build.Add<BlurFader>(camera);

            Example.Build.Add<EventSystem>(Example.Build.Object("EventSystem"));

            GameObject music = Example.Build.Object("Login Music");
            Example.Build.Add<AudioSource>(music);
            AudioFader loginAudio = Example.Build.Add<AudioFader>(music);
            // The music object is saved inactive. It reaches the LoginController as loginAudio
            // (the AudioFader), which holds the only reference to it kept here.
            music.SetActive(false);

            Canvas canvas = Example.Build.Canvas("Login Canvas");
            Transform ui = canvas.transform;

            // The sign-in and sign-up form.
            DisappearingUIElement mainPanel = Example.Build.Panel("Login Panel", ui);
            Transform signIn = Example.Build.UI("Sign In", mainPanel.transform).transform;
            InputField loginUsername = Example.Build.Input("Username", signIn);
            InputField loginPassword = Example.Build.Input("Password", signIn);
            Checkbox keepSignedIn = Example.Build.UI<Checkbox>("Keep Signed In", signIn);
            Example.Build.Add<Image>(keepSignedIn.gameObject);
            Example.Build.Label("Keep Signed In Label", keepSignedIn.transform, "Keep me signed in");
            // checkGraphic is a private field of Checkbox, so reflection sets it. It points at an
            // Image named "Check" that is a child of the checkbox.
            SetSerialized(keepSignedIn, "checkGraphic", Example.Build.UI<Image>("Check", keepSignedIn.transform));
            Button loginButton = Example.Build.Button("Login Button", signIn, "Log in");
            Button forgotButton = Example.Build.Button("Forgot Password Button", signIn, "Forgot password?");
            Button guestButton = Example.Build.Button("Guest Button", signIn, "Play as guest");
            Button facebookButton = Example.Build.Button("Facebook Button", signIn, "Facebook");
            Button googleButton = Example.Build.Button("Google Button", signIn, "Google");
            Button gameCenterButton = Example.Build.Button("Game Center Button", signIn, "Game Center");

            Transform signUp = Example.Build.UI("Sign Up", mainPanel.transform).transform;
            // The sign-up fields get prefixed one-word names such as "RegisterUsername". This
            // keeps them apart from the sign-in "Username" and "Password" at 38–39, so no two
            // input fields share a name.
            InputField username = Example.Build.Input("RegisterUsername", signUp);
            InputField password = Example.Build.Input("RegisterPassword", signUp);
            InputField passwordConfirm = Example.Build.Input("ConfirmPassword", signUp);
            InputField displayName = Example.Build.Input("DisplayName", signUp);
            InputField email = Example.Build.Input("Email", signUp);
            Button registerButton = Example.Build.Button("Register Button", signUp, "Sign up");
            Button createAccountButton = Example.Build.Button("Create Account Button", signUp, "Create account");

            DisappearingUIElement spinner = Example.Build.Panel("Spinner", ui);
            Example.Build.Label("Spinner Text", spinner.transform, "Signing in...");

            // The scripts: the city (here starting as login), its login controller and the handlers.
            GameObject login = Example.Build.Object("Login");
            GameObject buttonSound = Example.Build.Object("Button Sound", login.transform);
            // The REST controller receives both sets of fields, sign-up and sign-in, plus the
            // keep-signed-in checkbox. Its audio source is added to the separate "Button Sound"
            // child of Login.
            RestApiConnectionContrroller rest = Example.Build.Add<RestApiConnectionContrroller>(Example.Build.Object("Rest Api", login.transform), r => {
                r.userName = username;
                r.password = password;
                r.passwordConfirm = passwordConfirm;
                r.displayName = displayName;
                r.email = email;
                r.loginUserName = loginUsername;
                r.loginPassword = loginPassword;
                r.keepSignedIn = keepSignedIn;
                r.audioSrc = Example.Build.Add<AudioSource>(buttonSound);
            });
            // The warnings are built before the LoginController, because the controller's
            // initializer below stores them. They also receive the main panel's GameObject.
            WarningsController warnings = BuildWarnings(ui, mainPanel.gameObject);
            LoginController loginController = Example.Build.Add<LoginController>(login, l => {
                l.rest = rest;
                l.mainPanel = mainPanel;
                l.warnings = warnings;
                l.loginField = loginUsername;
                l.spinner = spinner;
                l.loginAudio = loginAudio;
                l.gameCenterButton = gameCenterButton.gameObject;
                l.googlePlayButton = googleButton.gameObject;
            });
            // The LoginController and the REST controller refer to each other. This back-reference
            // can only be set once both exist, so it is assigned here, after the Add call at 78.
            rest.controller = loginController;

            // Guest and registration are kept in locals because buttons are wired to them at
            // 118–119. The Facebook, Google and Game Center controller objects are only added;
            // their buttons call the LoginController instead.
            GuestController guest = Example.Build.Add<GuestController>(Example.Build.Object("Guest Login", login.transform));
            Example.Build.Add<FacebookController>(Example.Build.Object("Facebook Login", login.transform));
            Example.Build.Add<GoogleController>(Example.Build.Object("Google Login", login.transform));
            Example.Build.Add<GameCenterController>(Example.Build.Object("Game Center Login", login.transform));
            // The registration controller shares the very same InputField instances as the REST
            // controller. Text typed once is seen by both.
            CyvobexRegistrationController registration = Example.Build.Add<CyvobexRegistrationController>(Example.Build.Object("Registration", login.transform), c => {
                c.usernameField = username;
                c.passwordField = password;
                c.emailField = email;
                c.displayNameField = displayName;
                c.confirmPasswordField = passwordConfirm;
                c.authenticationUsernameField = loginUsername;
                c.authenticationPasswordField = loginPassword;
                c.keepMeSignedIn = keepSignedIn;
            });

            GameObject city = Example.Build.Object("City");
            GameObject cityLocations = Example.Build.Object("City Locations", city.transform);
            // The CityController gets a location table created in memory with
            // ScriptableObject.CreateInstance. The table holds a zero-length array, so this city
            // starts with no locations and exists to host the login.
            Example.Build.Add<CityController>(city, c => {
                c.locations = ScriptableObject.CreateInstance<ImageLocationCrossReference>();
                c.locations.locationArray = new CityController.LocationData[0];
                c.loginController = loginController;
                c.cityLocations = cityLocations;
            });

            // This must come after the LoginController is created, because the forgot-password
            // controller stores it. It must also come before 123, which binds forgotButton to this
            // controller.
            ForgotPasswordController forgot = BuildForgotPassword(ui, loginController);

            // All listeners are added at the end, once every target component exists.
            loginButton.onClick.AddPersistentListener(rest.AuthenticateUser);
            registerButton.onClick.AddPersistentListener(rest.RegisterUser);
            createAccountButton.onClick.AddPersistentListener(registration.Register);
            guestButton.onClick.AddPersistentListener(guest.Authenticate);
            facebookButton.onClick.AddPersistentListener(loginController.LoginThroughFacebook);
            // A lambda is needed here because LoginThroughGooglePlay takes an argument. The click
            // fixes that argument to true.
            googleButton.onClick.AddPersistentListener(() => loginController.LoginThroughGooglePlay(true));
            gameCenterButton.onClick.AddPersistentListener(loginController.LoginThroughtGamecenter);
            forgotButton.onClick.AddPersistentListener(forgot.OpenStep1);
        }

        /// <summary>The panel that slides in over the form: step 1 asks for the e-mail address,
        /// step 2 for the PIN and the new password.</summary>
        static ForgotPasswordController BuildForgotPassword(Transform ui, LoginController loginController)
        {
            GameObject root = Example.Build.UI("Forgot Password", ui);
            // The slider is set to hide on start toward the bottom. Its origPos is the zero
            // vector, so its resting position is (0, 0).
            SlidingUIElement slider = Example.Build.Add<SlidingUIElement>(root, s => {
                s.hideOnStart = true;
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });

            GameObject step1 = Example.Build.UI("Forgot Step 1", root.transform);
            InputField email = Example.Build.Input("ForgotEmail", step1.transform);
            Button send = Example.Build.Button("Send Email Button", step1.transform, "Send");
            Button close1 = Example.Build.Button("Close Forgot Password Button", step1.transform, "Close");
            // Step 1 is saved inactive, and so is step 2 at 149. Together with hideOnStart,
            // nothing of this panel shows until the controller acts.
            step1.SetActive(false);

            GameObject step2 = Example.Build.UI("Forgot Step 2", root.transform);
            InputField validation = Example.Build.Input("Pin", step2.transform);
            InputField newPassword = Example.Build.Input("NewPassword", step2.transform);
            InputField confirmPassword = Example.Build.Input("ConfirmNewPassword", step2.transform);
            Button change = Example.Build.Button("Change Password Button", step2.transform, "Change password");
            // Each step has its own close button, and both carry the same name. Both are bound to
            // forgot.Close at 163–164, so either one closes the whole panel.
            Button close2 = Example.Build.Button("Close Forgot Password Button", step2.transform, "Close");
            step2.SetActive(false);

            // The controller sits on the sliding root itself. It holds both steps, all four inputs
            // and the LoginController.
            ForgotPasswordController forgot = Example.Build.Add<ForgotPasswordController>(root, f => {
                f.step1 = step1;
                f.step2 = step2;
                f.slider = slider;
                f.email = email;
                f.validation = validation;
                f.newPassword = newPassword;
                f.confirmPassword = confirmPassword;
                f.loginController = loginController;
            });
            send.onClick.AddPersistentListener(forgot.SendStep1);
            change.onClick.AddPersistentListener(forgot.SendStep2);
            close1.onClick.AddPersistentListener(forgot.Close);
            close2.onClick.AddPersistentListener(forgot.Close);
            return forgot;
        }

        /// <summary>The warnings shown one after the other before the tutorial movie; a click on
        /// them skips the wait.</summary>
        static WarningsController BuildWarnings(Transform ui, GameObject mainPanel)
        {
            // The three warning panels are children of the background panel, so hiding the
            // background hides them all.
            DisappearingUIElement background = Example.Build.Panel("Warnings", ui);
            DisappearingUIElement first = Example.Build.Panel("First Warning", background.transform);
            DisappearingUIElement second = Example.Build.Panel("Second Warning", background.transform);
            DisappearingUIElement maleFemale = Example.Build.Panel("Male Female", background.transform);
            // The WarningsController is added to the background object, not to a new one. It is
            // returned so that Build can pass it to the LoginController.
            return Example.Build.Add<WarningsController>(background.gameObject, w => {
                w.first = first;
                w.second = second;
                w.maleFemale = maleFemale;
                w.backGround = background;
                w.mainPanel = mainPanel;
            });
        }

        /// <summary>A private serialized field, set as the scene file sets it.</summary>
        static void SetSerialized(object target, string field, object value)
        {
            // GetType gives the runtime type, and Instance with NonPublic finds private instance
            // fields declared on that type. A private field declared only on a base class is not
            // returned. If the name is not found, GetField returns null and the SetValue call
            // throws a NullReferenceException. The value must be assignable to the field's type,
            // or SetValue throws an ArgumentException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
