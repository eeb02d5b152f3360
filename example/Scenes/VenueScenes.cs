// Builds the venue scenes that SceneController maps the locations to (casinos, bars, apartment,
// shop, club house, penthouse, train station, airport) and the "Daily Bonus" scene that the global
// UI loads on top of the city. Each venue has its way back to the city ("City Exit", an
// EnterLocation to Location.City) and what its own scripts use; the airport holds the flight map.
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Map;
using Com.SelteTro.Loaded8s.Store;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    public static class VenueScenes
    {
        public static void BananaCabana() { Venue("Banana Cabana"); }
        public static void The8() { Venue("The 8"); }
        public static void WinWin() { Venue("Win Win Win"); }
        public static void The8Princeton() { Venue("The 8 Princeton"); }
        public static void DicePalace() { Venue("Dice Palace"); }
        public static void Legacy() { Venue("Legacy Bar"); }
        public static void Mustang() { Venue("Mustang Bar"); }
        public static void Montgomery() { Venue("Montgomery Bar"); }
        public static void Apartment() { Venue("Apartment"); }
        public static void TrainStation() { Venue("Train Station"); }

        public static void Shop()
        {
            Transform shop = Venue("Shaigeri Market");
            OpenStoreButton counter = Example.Build.Add<OpenStoreButton>(Example.Build.Button("Shop Counter", shop, "Shop").gameObject);
            counter.GetComponent<Button>().onClick.AddPersistentListener(counter.OpenStore);
        }

        /// <summary>The airport's flight map: a point for each city of the map (named after its
        /// City), the plane, and the map's title.</summary>
        public static void Airport()
        {
            Transform airport = Venue("Airport");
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

            Example.Build.Add<AirportMapController>(mapObject, m => {
                m.map = map;
                m.plane = animator;
                m.titleText = Example.Build.Label("Map Title", mapObject.transform);
            });
        }

        /// <summary>Loaded on top of the city when the daily bonus is received; closed by its button.</summary>
        public static void DailyBonus()
        {
            Canvas canvas = Example.Build.Canvas("Daily Bonus");
            Example.Build.Label("Daily Bonus Text", canvas.transform, "Your daily bonus has been added to your yonies!");
            Example.Build.Button("Daily Bonus OK", canvas.transform, "OK").onClick.AddPersistentListener(() => canvas.gameObject.SetActive(false));
        }

        /// <summary>A venue: camera, canvas with its title and the way back to the city. Returns the
        /// canvas, for what else the venue holds.</summary>
        public static Transform Venue(string title)
        {
            CityScenes.Camera();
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
