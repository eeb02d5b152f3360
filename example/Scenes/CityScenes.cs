// Builds the city scenes that SceneController.LoadCity picks from the player's city (NY001,
// Miam001, Los Angeles, Princeton, San Jose): the city's CityController with the objects of its
// start modes, the level-up notice, and the city's venues as EnterLocation objects under "City
// Locations" (hidden until the city starts), each named after its Location (`click The8`).
using System.Collections.Generic;
using Com.SelteTro.Loaded8s;
using UnityEngine;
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
            Camera();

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

            return Example.Build.Add<CityController>(city, c => {
                c.locations = ScriptableObject.CreateInstance<ImageLocationCrossReference>();
                c.locations.locationArray = icons.ToArray();
                c.cityLocations = cityLocations;
                c.tripodMain = Example.Build.Object("Tripod");
                c.tripotTemp = Inactive("Tutorial Tripod");
                c.hand = Inactive("Hand", city.transform);
                c.dispatcherNY = Inactive("City Dispatcher", city.transform);
                c.dispatcherFlyBy = Inactive("Fly By Dispatcher", city.transform);
                c.dispatcherLevelUp = levelUp;
                c.levelUpText = levelUpText;
                c.cityAudio = cityAudio;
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
        public static void Camera()
        {
            GameObject camera = Example.Build.Object("Main Camera");
            camera.tag = "MainCamera";
            Example.Build.Add<UnityEngine.Camera>(camera);
            Example.Build.Add<BlurOptimized>(camera);
            Example.Build.Add<BlurFader>(camera);
        }

        static GameObject Inactive(string name, Transform parent = null)
        {
            GameObject go = Example.Build.Object(name, parent);
            go.SetActive(false);
            return go;
        }
    }
}
