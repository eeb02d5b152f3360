// Builds the venue scenes that SceneController maps the locations to (casinos, bars, apartment,
// shop, club house, penthouse, train station, airport) and the "Daily Bonus" scene that the global
// UI loads on top of the city. Each venue has its way back to the city ("City Exit", an
// EnterLocation to Location.City) and what its own scripts use; the airport holds the flight map.
// The venues built here also have a camera fitted to the screen (FOVSwitcher) and a slide-in menu
// ("Venue Menu Button"); the casinos and the Legacy bar have their card table ("Table Button"), the
// train station its train and the airport its route lights.
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Map;
using Com.SelteTro.Loaded8s.Store;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    public static class VenueScenes
    {
        public static void BananaCabana() { CardTable(Room("Banana Cabana"), GameLocation.Casino, 50); }
        public static void The8() { CardTable(Room("The 8"), GameLocation.Casino, 100); }
        public static void WinWin() { CardTable(Room("Win Win Win"), GameLocation.Casino, 200); }
        public static void The8Princeton() { CardTable(Room("The 8 Princeton"), GameLocation.Casino, 150); }
        public static void DicePalace() { CardTable(Room("Dice Palace"), GameLocation.Casino, 500); }
        public static void Legacy() { CardTable(Room("Legacy Bar"), GameLocation.Legacy, 250); }
        public static void Mustang() { Room("Mustang Bar"); }
        public static void Montgomery() { Room("Montgomery Bar"); }
        public static void Apartment() { Room("Apartment"); }
        public static void TrainStation()
        {
            Room("Train Station");
            GameObject train = Example.Build.Object("Train");
            train.transform.position = new Vector3(-120f, 0f, 0f);
            Example.Build.Add<TrainMover>(train, t => { t.midPoint = new Vector3(); t.endPoint = new Vector3(120f, 0f, 0f); t.smoothTime = 1f; });
        }

        public static void Shop()
        {
            Transform shop = Room("Shaigeri Market");
            OpenStoreButton counter = Example.Build.Add<OpenStoreButton>(Example.Build.Button("Shop Counter", shop, "Shop").gameObject);
            counter.GetComponent<Button>().onClick.AddPersistentListener(counter.OpenStore);
        }

        /// <summary>The airport's flight map: a point for each city of the map (named after its
        /// City), the plane, and the map's title.</summary>
        public static void Airport()
        {
            Transform airport = Room("Airport");
            GameObject mapObject = Example.Build.UI("Flight Map", airport);
            SlidingUIElement map = Example.Build.Add<SlidingUIElement>(mapObject, s => {
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });
            City[] cities = { City.NewYork, City.Princeton, City.Miami, City.LosAngeles, City.SanJose };
            for (int i = 0; i < cities.Length; i++)
            {
                City id = cities[i];
                MapPointButton point = Example.Build.UI<MapPointButton>(id.ToString(), mapObject.transform, p => {
                    p.id = id;
                    p.nameText = Example.Build.Label(id + " Name", p.transform);
                    p.shortNameText = Example.Build.Label(id + " Short Name", p.transform);
                    p.costText = Example.Build.Label(id + " Cost", p.transform);
                    p.lockedMark = Example.Build.UI(id + " Locked", p.transform);
                });
                Example.Build.Add<Image>(point.gameObject);
                point.transform.localPosition = new Vector3(100f * i - 250f, 40f * (i % 3) - 40f, 0f);
            }
            GameObject plane = Example.Build.UI("Plane", mapObject.transform);
            Example.Build.Add<Image>(plane);
            PlaneAnimator animator = Example.Build.Add<PlaneAnimator>(plane);
            plane.SetActive(false);

            // The lights of the route between the cities, lit one after another.
            GameObject route = Example.Build.UI("Route", mapObject.transform);
            Example.Build.Add<ConnectionAnimation>(route, c => {
                c.time = 0.25f;
                c.squares = new GameObject[4];
                for (int i = 0; i < 4; i++) c.squares[i] = Example.Build.UI<Image>("Route Light " + (i + 1), route.transform).gameObject;
            });

            Example.Build.Add<AirportMapController>(mapObject, m => {
                m.map = map;
                m.plane = animator;
                m.titleText = Example.Build.Label("Map Title", mapObject.transform);
            });
        }

        /// <summary>The venue's card table: its button takes the player to a table of the venue
        /// (the table's kind and its cost are the scene's data).</summary>
        static void CardTable(Transform canvas, GameLocation location, int cost)
        {
            Example.Build.Button("Table Button", canvas, "Play for " + cost + " yonies").onClick.AddPersistentListener(() => Toolbox.game.GoToTable(location, cost));
        }

        /// <summary>Loaded on top of the city when the daily bonus is received; closed by its button.</summary>
        public static void DailyBonus()
        {
            Canvas canvas = Example.Build.Canvas("Daily Bonus");
            Example.Build.Label("Daily Bonus Text", canvas.transform, "Your daily bonus has been added to your yonies!");
            Example.Build.Button("Daily Bonus OK", canvas.transform, "OK").onClick.AddPersistentListener(() => canvas.gameObject.SetActive(false));
        }

        /// <summary>A venue of this file: with its camera fitted to the screen and its menu, which
        /// slides in over a backdrop that closes it and holds the way to the settings.</summary>
        static Transform Room(string title)
        {
            UnityEngine.Camera camera;
            Transform canvas = Venue(title, out camera);
            camera.orthographic = true;
            Example.Build.Add<FOVSwitcher>(camera.gameObject, f => f.baseValue = 10f);

            DisappearingUIElement backdrop = Example.Build.Panel("Venue Menu Backdrop", canvas);
            Example.Build.Add<Image>(backdrop.gameObject);
            GameObject panel = Example.Build.UI("Venue Menu", canvas);
            SlidingUIElement slider = Example.Build.Add<SlidingUIElement>(panel, s => {
                s.hideOnStart = true;
                s.hideDirection = RectTransformExtensions.Direction.LEFT;
                s.origPos = new Vector2();
            });
            InGameMenu menu = Example.Build.Add<InGameMenu>(panel, m => { m.obfuscator = backdrop; m.mySlider = slider; });
            Example.Build.Button("Venue Menu Settings", panel.transform, "Settings").onClick.AddPersistentListener(() => {
                menu.GetOut();
                GameController.Instance.settingsController.Open();
            });
            Example.Build.Button("Venue Menu Button", canvas, "Menu").onClick.AddPersistentListener(menu.ComeIn);
            Example.Build.Add<Button>(backdrop.gameObject).onClick.AddPersistentListener(menu.ObfuscatorClicked);
            return canvas;
        }

        /// <summary>A venue: camera, canvas with its title and the way back to the city. Returns the
        /// canvas, for what else the venue holds.</summary>
        public static Transform Venue(string title)
        {
            UnityEngine.Camera camera;
            return Venue(title, out camera);
        }

        static Transform Venue(string title, out UnityEngine.Camera camera)
        {
            camera = CityScenes.Camera();
            Canvas canvas = Example.Build.Canvas(title + " Canvas");
            Example.Build.Label("Venue Title", canvas.transform, title);
            Image exit = Example.Build.UI<Image>("City Exit", canvas.transform);
            Example.Build.Label("City Exit Label", exit.transform, "Back to the city");
            Image exitLock = Example.Build.UI<Image>("City Exit Lock", exit.transform);
            Example.Build.Add<EnterLocation>(exit.gameObject, e => {
                e.myLocation = Location.City;
                e.myImage = exit;
                e.lockImage = exitLock;
            });
            return canvas.transform;
        }
    }
}
