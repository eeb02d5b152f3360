/*
 * Drives the game's scripted sequences and scene scripts frame by frame and checks what the player
 * sees and where they are sent. The dispatcher test builds its objects by hand and steps Engine
 * directly, with a recording ISceneController in Toolbox.scene. The other tests run a full
 * GameSession, log in through LogIn and move between scenes, waiting with WaitForScene or
 * WaitForCity before each check. Each test ends by asserting that Engine logged no errors.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using Loaded8sServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using CityScenes = Example.Scenes.CityScenes;

/// <summary>
/// Scripted sequences (Dispatcher, the city's start modes and fly-by, OnTutorial, CutScene,
/// Switcher) and the venue and camera scripts of the city and venue scenes.
/// </summary>
public class SequenceTests
{
    /// <summary>Records where the scripts send the player, in place of the scene loader.</summary>
    class Scenes : ISceneController
    {
        /// <summary>
        /// Each scene call appends one entry: the target location's name, or "last" or "casino".
        /// </summary>
        public readonly List<string> log = new List<string>();
        public LocationInfo currentLocation { get { return new LocationInfo(); } }
        public void GoToLocation(Location location, bool reload, Action callback = null) { log.Add(location.ToString()); }
        public void GoToLocation(Location location, Action callback = null) { log.Add(location.ToString()); }
        public void GoToLastLocation(Action callback = null) { log.Add("last"); }
        public void GoToLastLocation(bool reload, Action callback = null) { log.Add("last"); }
        public void GoToLastCasino(Action callback = null) { log.Add("casino"); }
    }

    [Fact]
    public void ADispatcherRunsItsEventsInOrderAfterItsStartFramesThenTurnsItselfOff()
    {
        // The engine is shut down at both ends, the second time in finally, so a failed assertion
        // still runs it and still clears Toolbox.scene.
        Engine.Shutdown();
        var scenes = new Scenes();
        Toolbox.scene = scenes;
        try
        {
            // The box starts transparent and inactive so its fade-in can be seen; its Text and
            // LineFitter receive the dispatched lines.
            var box = new GameObject("Box", typeof(RectTransform), typeof(CanvasGroup), typeof(DisappearingUIElement), typeof(Text), typeof(LineFitter));
            box.GetComponent<CanvasGroup>().alpha = 0f;
            box.SetActive(false);
            Text text = box.GetComponent<Text>();
            var go = new GameObject("Sequence");
            // Made while the game runs: the events are set after the dispatcher wakes.
            CityScenes.Dispatcher(go, box.GetComponent<LineFitter>(),
                CityScenes.Event("TEXT_APPEAR"), CityScenes.Event("TEXT", "flyby-city"), CityScenes.Event("INVOKE", call: () => scenes.log.Add("invoked")),
                CityScenes.Event("WAIT", time: 5f), CityScenes.Event("TEXT", "Plain words"), CityScenes.Event("WAIT", time: 1f),
                CityScenes.Event("TEXT_DISAPPEAR"), CityScenes.Event("END"));
            // Over the first four frames nothing runs: the box stays inactive and no call is
            // logged.
            Frames(4);
            Assert.False(box.activeSelf);
            Assert.Empty(scenes.log);

            // The text box fades in, then the text flows and the call is made at once.
            Assert.InRange(FramesUntil(() => scenes.log.Count > 0), 1, 6);
            Assert.Equal(1f, box.GetComponent<CanvasGroup>().alpha);
            // At 24 frames per second, 24 * 5 - 12 = 108 frames is 4.5 s, still inside the 5 s
            // WAIT, so the first text is on screen and nothing after it has run.
            Frames(24 * 5 - 12);
            Assert.Equal("This is New York, the city that never sleeps.", text.text);
            Assert.Equal(new[] { "invoked" }, scenes.log);

            // The second TEXT comes after the wait; a text change alone calls nothing on the scene
            // controller.
            FramesUntil(() => text.text == "Plain words");
            Assert.Equal(new[] { "invoked" }, scenes.log);
            // The 1 s WAIT is 24 frames, plus the fade-out of TEXT_DISAPPEAR, so GoToLastLocation
            // is logged 24 to 40 frames after the second text.
            Assert.InRange(FramesUntil(() => scenes.log.Count > 1), 24, 40);
            Assert.False(box.activeSelf);
            Assert.False(go.activeSelf);
            Assert.Equal(new[] { "invoked", "last" }, scenes.log);
            Assert.Empty(Engine.errors);
        }
        finally
        {
            Engine.Shutdown();
            Toolbox.scene = null;
        }
    }

    /// <summary>How far the global UI's profile block is faded in.</summary>
    static float GlobalUI()
    {
        GameObject block = GameSession.Find("Profile Block");
        return block == null ? 0f : block.GetComponent<CanvasGroup>().alpha;
    }

    [Fact]
    public void TheCityStartsAsThePlayersStateSaysAndItsTourReportsTheCityTutorialsEnd()
    {
        using (var game = new GameSession())
        {
            // The server-side account object is kept so the test can read what the city tour
            // reports to the server.
            object me = LogIn(game);
            game.Click("City Exit");
            WaitForCity(game);
            game.RunUntil(() => TextBox() == "Welcome to the city! Tap a venue to go in.", what: "the city dispatcher's text");
            game.RunUntil(() => GlobalUI() == 1f, what: "the global UI, turned on by the greeting");
            // With the city tutorial pending and the main tutorial off, the city offers the tour
            // and the normal tripod camera, without the tutorial hand.
            Assert.NotNull(GameSession.Find("City Tour"));
            Assert.NotNull(GameSession.Find("Tripod"));
            Assert.Null(GameSession.Find("Hand"));

            game.Click("City Tour");
            // Starting the tour moves to the NewYorkTutorial location, where the fly-by shows a
            // skip button.
            game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.NewYorkTutorial && GameSession.Find("Skip Fly By") != null, what: "the fly-by");
            game.RunUntil(() => TextBox() == "This is New York, the city that never sleeps.", what: "the fly-by's text");
            game.RunUntil(() => GlobalUI() == 0f, what: "the global UI, turned off for the fly-by");
            Assert.Null(GameSession.Find("City Dispatcher"));
            Assert.True(((Dictionary<string, bool>)Get(me, "subTutorial"))["city"]);

            // Skipping returns to the city and clears the city flag both on the server account and
            // in the client's player data.
            game.Click("Skip Fly By");
            WaitForCity(game);
            Assert.Equal(Location.City, Toolbox.scene.currentLocation.location);
            Assert.False(((Dictionary<string, bool>)Get(me, "subTutorial"))["city"]);
            Assert.False(Toolbox.game.playerData.subTutorial.city);
            game.Run(30);
            Assert.NotNull(GameSession.Find("City Dispatcher"));
            Assert.Null(GameSession.Find("City Tour"));

            // In the main tutorial the city has the tutorial camera and the hand, and only Banana Cabana.
            Toolbox.game.playerData.tutorial = true;
            GameController.Instance.uiController.ReturnToCity();
            game.RunUntil(() => GameSession.Find("Hand") != null, what: "the hand");
            Assert.NotNull(GameSession.Find("Tutorial Tripod"));
            Assert.Null(GameSession.Find("Tripod"));
            Assert.Null(GameSession.Find("City Dispatcher"));
            Assert.NotNull(GameSession.Find("BannanaKabanna"));
            Assert.Null(GameSession.Find("The8"));
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void OnTutorialFiresForItsFlagAndCutScenesAndSwitchersShowTheirObjectsThenGoOn()
    {
        using (var game = new GameSession())
        {
            LogIn(game);
            PlayerData data = Toolbox.game.playerData;
            var fired = new List<OnTutorial.Type>();
            data.subTutorial.shop = true;
            data.subTutorial.casino = false;
            foreach (OnTutorial.Type type in new[] { OnTutorial.Type.MAIN, OnTutorial.Type.SHOP, OnTutorial.Type.CASINO })
                OnTutorialOf(type, fired);
            // Two frames let each OnTutorial check its flag: only SHOP fires, with the main
            // tutorial and the casino sub-tutorial off.
            game.Run(2);
            Assert.Equal(new[] { OnTutorial.Type.SHOP }, fired.ToArray());
            data.tutorial = true;
            OnTutorialOf(OnTutorial.Type.MAIN, fired);
            OnTutorialOf(OnTutorial.Type.SHOP, fired);
            // With the main tutorial on, a single MAIN entry is added and the new SHOP listener
            // does not fire.
            game.Run(2);
            data.tutorial = false;
            Assert.Equal(new[] { OnTutorial.Type.SHOP, OnTutorial.Type.MAIN }, fired.ToArray());

            var shown = new GameObject("Shown");
            shown.SetActive(false);
            CutScene cut = new GameObject("Cut").AddComponent<CutScene>();
            cut.framesToWait = 3;
            cut.objectsToLoad = new[] { shown };
            cut.location = Location.Apartment;
            game.Run(2);
            // Two frames in, the loading cover is up; after 24 * 4 = 96 more frames the object is
            // still hidden.
            Assert.True(Toolbox.loading.isLoading);
            game.Run(24 * 4);
            Assert.False(shown.activeSelf);
            // The objects are shown first, then the cover goes, and only after that does EndScene
            // move to the Apartment scene.
            game.RunUntil(() => shown.activeSelf, what: "the cutscene's objects");
            game.RunUntil(() => !Toolbox.loading.isLoading, what: "the cover to go");
            cut.EndScene();
            WaitForScene(game, "Apartment_001");

            var off = new GameObject("Off");
            var on = new GameObject("On");
            on.SetActive(false);
            Switcher switcher = new GameObject("Switcher").AddComponent<Switcher>();
            // Each SwitcherData sets its object active or inactive to its state; with framesToWait
            // 4 nothing changes in the first three frames, and both have switched by the fifth.
            switcher.framesToWait = 4;
            switcher.objectsToLoad = new List<Switcher.SwitcherData> {
                new Switcher.SwitcherData { gObj = off, state = false }, new Switcher.SwitcherData { gObj = on, state = true } };
            switcher.Switch();
            game.Run(3);
            Assert.True(off.activeSelf && !on.activeSelf);
            game.Run(2);
            Assert.True(!off.activeSelf && on.activeSelf);
            // EndScene takes the target location directly, here the train station.
            switcher.EndScene(Location.TrainStation);
            WaitForScene(game, "Train station 01 - victoria jackson");
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void TheVenueAndCameraScriptsRunInTheCityAndVenueScenes()
    {
        using (var game = new GameSession())
        {
            LogIn(game);
            // An orthographic size of height * 10 / width gives a visible width of 2 * size *
            // width / height = 20 world units on any screen.
            Assert.Equal(Screen.height * 10f / Screen.width, Camera.main.orthographicSize, 3);
            game.Click("Venue Menu Button");
            game.RunUntil(() => GameSession.Find("Venue Menu Backdrop") != null, what: "the menu");
            game.Run(24);
            game.Click("Venue Menu Backdrop");
            game.RunUntil(() => GameSession.Find("Venue Menu Backdrop") == null, what: "the menu to close");

            game.Click("City Exit");
            WaitForCity(game);
            Transform car = GameSession.Find("Car").transform, camera = Camera.main.transform;
            Vector3 carAt = car.position, cameraAt = camera.position;
            game.Run(48);
            Assert.NotEqual(carAt, car.position);
            Assert.NotEqual(cameraAt, camera.position);
            string[] lights = { "Lights Dawn", "Lights Night", "Lights Noon" };
            for (int i = 0; i < lights.Length; i++)
                Assert.Equal(i == (int)GameController.Instance.currentDayTime, GameSession.Find(lights[i]) != null);
            Assert.Equal(1, GameSession.Find("Square").transform.childCount);

            // The pigeons on a curve run backward: below zero they go on through the curve.
            Transform pigeons = GameSession.Find("Square").transform.GetChild(0);
            UpDownMover mover = pigeons.GetComponent<UpDownMover>();
            mover.movementType = UpDownMover.MovementType.Curve;
            mover.movementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            mover.opposite = true;
            mover.speed = 40f;
            // The run length scales with the elapsed game time; with Time.time 12 s, speed 40 and
            // 1/24 s frames it is (int)(12 / 40 * 24) + 3 = 10 frames.
            game.Run((int)(Time.time / mover.speed / Time.deltaTime) + 3);
            var heights = new HashSet<float>();
            for (int i = 0; i < 3; i++)
            {
                game.Run(1);
                heights.Add(pigeons.position.y);
            }
            // Three different heights over three frames show the pigeons still moving rather than
            // held at one end of the curve.
            Assert.Equal(3, heights.Count);

            game.Click("AirPort");
            WaitForScene(game, "Airport_001");
            game.RunUntil(() => GameSession.Find("Route Light 3") != null, what: "the route's lights");
            GameController.Instance.uiController.ReturnToCity();
            WaitForCity(game);
            Toolbox.scene.GoToLocation(Location.TrainStation);
            WaitForScene(game, "Train station 01 - victoria jackson");
            Transform train = GameSession.Find("Train").transform;
            game.RunUntil(() => train.position.x > -1f, what: "the train");
            Assert.Empty(Engine.errors);
        }
    }

    static void OnTutorialOf(OnTutorial.Type type, List<OnTutorial.Type> fired)
    {
        // Each call adds a new OnTutorial; its event is created before the listener is added, and
        // the listener records the type when it fires.
        OnTutorial on = new GameObject("On " + type).AddComponent<OnTutorial>();
        on.type = type;
        on.onTutorial = new OnTutorial.OnTutorialEvent();
        on.onTutorial.AddListener(() => fired.Add(type));
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    /// <summary>Runs frames until the condition holds (at most 10 s of game time); returns how many.</summary>
    static int FramesUntil(Func<bool> condition)
    {
        int frames = 0;
        // Stops after 240 frames and returns 240 when the condition never holds, which the InRange
        // checks with smaller upper bounds then reject.
        for (; !condition() && frames < 240; frames++) Engine.Step();
        return frames;
    }

    static string TextBox()
    {
        GameObject box = GameSession.Find("City Text Box");
        return box == null ? null : box.GetComponent<Text>().text;
    }

    /// <summary>A registered player out of the main tutorial (city tutorial pending, daily bonus
    /// taken) logs in and arrives at The 8.</summary>
    static object LogIn(GameSession game)
    {
        // Login waits until the login panel is fully faded in.
        game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
        // The account is made directly in the StandInServer's private data field through
        // reflection, then edited before logging in.
        object data = typeof(StandInServer).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.server);
        object me = data.GetType().GetMethod("NewAccount").Invoke(data, new object[] { "Tester" });
        Set(me, "tutorial", false);
        Set(me, "lastBonus", DateTime.UtcNow);
        Set(me, "userName", "tester");
        Set(me, "password", "secret1");
        game.host.Run("type Username tester");
        game.host.Run("type Password secret1");
        game.Click("Login Button");
        WaitForScene(game, "Casino_NY_the_eight");
        return me;
    }

    static void WaitForScene(GameSession game, string scene)
    {
        // A scene counts as reached only when it is active and the loading cover is gone.
        game.RunUntil(() => SceneManager.GetActiveScene().name == scene && !Toolbox.loading.isLoading, what: scene);
    }

    static void WaitForCity(GameSession game)
    {
        WaitForScene(game, "NY001");
        // The city is ready once its controller exists and its locations object is active, which
        // comes after the scene itself has loaded.
        game.RunUntil(() => CityController.instance != null && CityController.instance.cityLocations.activeSelf, what: "the city's start");
    }

    static object Get(object account, string field)
    {
        // Type.GetField with only a name finds public fields; a missing field makes GetField
        // return null and this call throw.
        return account.GetType().GetField(field).GetValue(account);
    }

    static void Set(object account, string field, object value)
    {
        account.GetType().GetField(field).SetValue(account, value);
    }
}
