// Builds the city scenes that SceneController.LoadCity picks from the player's city (NY001,
// Miam001, Los Angeles, Princeton, San Jose): the city's CityController with the objects of its
// start modes, the level-up notice, and the city's venues as EnterLocation objects under "City
// Locations" (hidden until the city starts), each named after its Location (`click The8`).
// The start modes: the camera rig (Tripod, gliding in with TripodDampener) or, in the main
// tutorial, the tutorial tripod and the hand over Banana Cabana; the city dispatcher, whose
// OnTutorial offers the city tour ("City Tour") while the city sub-tutorial is pending; and the
// fly-by at Location.NewYorkTutorial, whose skip button ("Skip Fly By") or last event reports the
// city tutorial's end and goes back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Example.Scenes
{
    public static class CityScenes
    {
        public static void NewYork()
        {
            City(Location.BannanaKabanna, Location.The8, Location.Winwin, Location.Legacy, Location.Mustang, Location.Montgomery,
                Location.Apartment, Location.ShayGary, Location.ClubHouse, Location.AirPort, Location.TrainStation);
        }

        public static void Miami() { City(Location.Winwin, Location.AirPort); }

        public static void LosAngeles() { City(Location.DicePalace, Location.AirPort); }

        public static void Princeton() { City(Location.The8Princeton, Location.TrainStation, Location.AirPort); }

        public static void SanJose() { City(Location.AirPort); }

        /// <summary>A city with these venues; the scene's builder may add to what it returns.</summary>
        public static CityController City(params Location[] venues)
        {
            UnityEngine.Camera camera = Camera();
            CityController controller = null; // the scene's CityController, made last; the events call it

            Canvas canvas = Example.Build.Canvas("City Canvas");
            GameObject city = Example.Build.UI("City", canvas.transform);
            GameObject cityLocations = Example.Build.UI("City Locations", city.transform);
            cityLocations.SetActive(false);

            var icons = new List<CityController.LocationData>();
            foreach (Location venue in venues)
            {
                Enter(venue, cityLocations.transform);
                icons.Add(new CityController.LocationData {
                    name = venue,
                    unlocked = new Sprite { name = venue + " open" },
                    locked = new Sprite { name = venue + " locked" }
                });
            }

            // The level-up notice: shown by the city with the new level, closed by its button.
            GameObject levelUp = Example.Build.UI("Level Up", canvas.transform);
            Example.Build.Label("Level Up Title", levelUp.transform, "Level up!");
            Text levelUpText = Example.Build.Label("Level Up Text", levelUp.transform);
            Example.Build.Button("Level Up OK", levelUp.transform, "OK").onClick.AddPersistentListener(() => levelUp.SetActive(false));
            levelUp.SetActive(false);

            GameObject music = Example.Build.Object("City Music");
            AudioSource cityAudio = Example.Build.Add<AudioSource>(music);
            music.SetActive(false);

            // The camera rigs: the main one glides in when the scene opens and pans by drag; the
            // tutorial one holds the view over Banana Cabana.
            GameObject tripod = Example.Build.Object("Tripod");
            tripod.transform.position = new Vector3(0f, 0f, -20f);
            Tripod mainTripod = Example.Build.Add<Tripod>(tripod, t => {
                t.camera = camera;
                t.offset = new Vector3(0f, 60f, -60f);
                t.minZoom = 20f;
                t.maxZoom = 120f;
            });
            Example.Build.Add<TripodDampener>(tripod, d => d.tripod = mainTripod);
            GameObject tutorialTripod = Example.Build.Object("Tutorial Tripod");
            tutorialTripod.transform.position = new Vector3(-30f, 0f, 10f);
            Example.Build.Add<Tripod>(tutorialTripod, t => {
                t.camera = camera;
                t.offset = new Vector3(0f, 40f, -40f);
                t.moveEnabled = false;
            });
            tutorialTripod.SetActive(false);

            // The hand: a sign in the city, bobbing over Banana Cabana and turned to the camera.
            GameObject hand = Example.Build.Object("Hand");
            hand.transform.position = new Vector3(-30f, 12f, 10f);
            Example.Build.Add<Canvas>(hand);
            Example.Build.Add<Image>(Example.Build.UI("Hand Image", hand.transform));
            Example.Build.Add<UpDownMover>(hand, m => { m.deltaMax = 2f; m.speed = 3f; });
            Example.Build.Add<RotateCanvas>(hand);
            hand.SetActive(false);

            TimeOfDay();
            GameObject car = Example.Build.Object("Car");
            Example.Build.Add<LineMover>(car, m => {
                m.start = new Vector3(-80f, 0f, -5f);
                m.end = new Vector3(80f, 0f, -5f);
                m.speed = 15f;
            });
            if (Resources.Load<GameObject>("Pigeons") == null)
            {
                GameObject pigeons = Example.Build.Object("Pigeons");
                Example.Build.Add<UpDownMover>(pigeons, m => m.deltaMax = 1f);
                Resources.Register("Pigeons", pigeons);
            }
            Example.Build.Add<Instantiator>(Example.Build.Object("Square"), i => i.prefabs = new[] { Resources.Load<GameObject>("Pigeons") });

            // The dispatchers' text box, and the sounds of their texts.
            GameObject box = Example.Build.UI("City Text Box", canvas.transform);
            Example.Build.Add<CanvasGroup>(box).alpha = 0f;
            Example.Build.Add<DisappearingUIElement>(box);
            Example.Build.Add<Text>(box);
            LineFitter textBox = Example.Build.Add<LineFitter>(box);
            box.SetActive(false);
            TextAudioController sounds = Example.Build.Add<TextAudioController>(Example.Build.Object("Text Audio", city.transform), a => {
                a.swoosh = Example.Build.Add<AudioSource>(Example.Build.Object("Swoosh", a.transform));
                a.melody1 = Example.Build.Add<AudioSource>(Example.Build.Object("Melody", a.transform));
            });

            // The city dispatcher greets the player and turns the global UI on; while the city
            // tutorial is pending, its OnTutorial brings up the button to the fly-by.
            GameObject cityDispatcher = Example.Build.UI("City Dispatcher", city.transform);
            Button tour = Example.Build.Button("City Tour", canvas.transform, "Take the city tour");
            tour.gameObject.SetActive(false);
            Switcher switcher = Example.Build.Add<Switcher>(cityDispatcher, w => {
                w.framesToWait = 10;
                w.objectsToLoad = new List<Switcher.SwitcherData> { new Switcher.SwitcherData { gObj = tour.gameObject, state = true } };
            });
            tour.onClick.AddPersistentListener(() => switcher.EndScene(Location.NewYorkTutorial));
            Example.Build.Add<OnTutorial>(cityDispatcher, o => {
                o.type = OnTutorial.Type.CITY;
                o.onTutorial = new OnTutorial.OnTutorialEvent();
                o.onTutorial.AddPersistentListener(switcher.Switch);
            });
            Dispatcher(cityDispatcher, textBox,
                Event("INVOKE", call: () => controller.ChangeUIStatusON()), Event("TEXT_APPEAR"), Event("INVOKE", call: sounds.PlayMelody), Event("TEXT", "city-welcome"),
                Event("WAIT", time: 6f), Event("TEXT_DISAPPEAR"));
            cityDispatcher.SetActive(false);

            // The fly-by over the city, with the global UI off, and its skip button.
            GameObject flyBy = Example.Build.UI("Fly By Dispatcher", city.transform);
            DispatcherSkipButton skip = Example.Build.Add<DispatcherSkipButton>(Example.Build.Button("Skip Fly By", flyBy.transform, "Skip").gameObject);
            skip.dispatcher = flyBy;
            skip.GetComponent<Button>().onClick.AddPersistentListener(skip.SkipFlyBy);
            Dispatcher(flyBy, textBox,
                Event("INVOKE", call: () => controller.ChangeUIStatusOFF()), Event("TEXT_APPEAR"), Event("INVOKE", call: sounds.PlaySwoosh), Event("TEXT", "flyby-city"), Event("WAIT", time: 5f),
                Event("TEXT", "flyby-venues"), Event("WAIT", time: 6f), Event("TEXT_DISAPPEAR"), Event("INVOKE", call: skip.SkipFlyBy));
            flyBy.SetActive(false);

            return controller = Example.Build.Add<CityController>(city, c => {
                c.locations = ScriptableObject.CreateInstance<ImageLocationCrossReference>();
                c.locations.locationArray = icons.ToArray();
                c.cityLocations = cityLocations;
                c.tripodMain = tripod;
                c.tripotTemp = tutorialTripod;
                c.hand = hand;
                c.dispatcherNY = cityDispatcher;
                c.dispatcherFlyBy = flyBy;
                c.dispatcherLevelUp = levelUp;
                c.levelUpText = levelUpText;
                c.cityAudio = cityAudio;
            });
        }

        /// <summary>A Dispatcher with its events (scene data), each made by Event.</summary>
        public static Dispatcher Dispatcher(GameObject go, LineFitter textBox, params object[] events)
        {
            Type eventType = typeof(Dispatcher).GetNestedType("Event", BindingFlags.NonPublic);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(eventType));
            foreach (object e in events) list.Add(e);
            return Example.Build.Add<Dispatcher>(go, d => {
                d.textBox = textBox;
                typeof(Dispatcher).GetField("events", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(d, list);
            });
        }

        /// <summary>A dispatcher event: its type's name (TEXT, INVOKE, WAIT, END, TEXT_APPEAR,
        /// TEXT_DISAPPEAR), the text's localisation key, the wait's seconds, the call it invokes.</summary>
        public static object Event(string type, string text = "", float time = 0f, UnityAction call = null)
        {
            Type eventType = typeof(Dispatcher).GetNestedType("Event", BindingFlags.NonPublic);
            object e = Activator.CreateInstance(eventType, true);
            var invocation = new UnityEvent();
            if (call != null) invocation.AddPersistentListener(call);
            eventType.GetField("type").SetValue(e, Enum.Parse(typeof(Dispatcher).GetNestedType("EventType", BindingFlags.NonPublic), type));
            eventType.GetField("text").SetValue(e, text);
            eventType.GetField("time").SetValue(e, time);
            eventType.GetField("invocation").SetValue(e, invocation);
            return e;
        }

        /// <summary>The city's sky and lights for the time of day.</summary>
        static void TimeOfDay()
        {
            GameObject sky = Example.Build.Object("Time Of Day");
            Example.Build.Add<TimeOfDayController>(sky, t => {
                t.dawn = new Material { name = "Sky Dawn" };
                t.day = new Material { name = "Sky Day" };
                t.night = new Material { name = "Sky Night" };
                t.colorDawn = new Color(0.9f, 0.6f, 0.5f, 1f);
                t.colorDay = new Color(0.7f, 0.8f, 1f, 1f);
                t.colorNight = new Color(0.1f, 0.1f, 0.3f, 1f);
                t.lightsDawn = Example.Build.Object("Lights Dawn", sky.transform);
                t.lightsNoon = Example.Build.Object("Lights Noon", sky.transform);
                t.lightsNight = Example.Build.Object("Lights Night", sky.transform);
                t.waterMaterial = new Material { name = "Water" };
                t.dawnCube = new Cubemap();
                t.dayCube = new Cubemap();
                t.nightCube = new Cubemap();
                t.nightRotation = 180f;
            });
        }

        /// <summary>A venue's door in the city: its picture, lock mark and, for bars, stars. Its
        /// gate level is the scene's value, which EnterLocation overrides for some venues.</summary>
        public static EnterLocation Enter(Location venue, Transform parent, int lockedBelowLevel = 0)
        {
            Image image = Example.Build.UI<Image>(venue.ToString(), parent);
            Image lockImage = Example.Build.UI<Image>(venue + " Lock", image.transform);
            BarStarsController stars = null;
            if (venue == Location.Legacy || venue == Location.Mustang || venue == Location.Montgomery)
            {
                stars = Example.Build.UI<BarStarsController>(venue + " Stars", image.transform);
                stars.starList = new StarSpriteSwitcher[3];
                for (int i = 0; i < 3; i++)
                    stars.starList[i] = Example.Build.UI<StarSpriteSwitcher>(venue + " Star " + (i + 1), stars.transform, s => {
                        Example.Build.Add<Image>(s.gameObject);
                        s.on = new Sprite { name = "star on" };
                        s.off = new Sprite { name = "star off" };
                    });
                stars.gameObject.SetActive(false);
                if (venue == Location.Legacy) lockedBelowLevel = 5;
            }
            return Example.Build.Add<EnterLocation>(image.gameObject, e => {
                e.myLocation = venue;
                e.myImage = image;
                e.lockImage = lockImage;
                e.barStarController = stars;
                e.lockedBelowLevel = lockedBelowLevel;
            });
        }

        /// <summary>The scene's camera, with the blur the global UI fades.</summary>
        public static UnityEngine.Camera Camera()
        {
            GameObject camera = Example.Build.Object("Main Camera");
            camera.tag = "MainCamera";
            UnityEngine.Camera c = Example.Build.Add<UnityEngine.Camera>(camera);
            Example.Build.Add<BlurOptimized>(camera);
            Example.Build.Add<BlurFader>(camera);
            return c;
        }
    }
}
