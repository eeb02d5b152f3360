/*
 * Maps each game Location to a scene and a type, and drives scene changes. GoToLocation looks the
 * Location up in the table built in Awake. City goes through LoadCity to the current city's scene;
 * any other location loads its mapped scene through GoToScene, which falls back to the eight
 * casino scene for names not in the build. The loading screen is shown first, then LoadSceneAsync
 * runs at low background priority with loading set. Unity's sceneLoaded event reaches
 * InternalOnSceneLoaded, which hides loading, restores the priority, runs the pending callback,
 * clears loading and starts a city controller mode. The new location is also reported to the
 * server unless masked out or in tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// Pairs a Location with its LocationType and the scene it loads. As a struct, a copy read from
    /// locs can be changed without touching the table.
    /// </summary>
    public struct LocationInfo
    {
        public Location location;
        public LocationType type;
        public string sceneName;

        public LocationInfo(Location location, LocationType type, string sceneName)
        {
            this.location = location;
            this.type = type;
            this.sceneName = sceneName;
        }
    }

    public class SceneController : MonoBehaviour, ISceneController
    {
        public enum DayTime
        {
            DAWN,
            NIGHT,
            DAY
        }
        public bool isSceneLoading;

        /// <summary>
        /// Bit mask that GoToLocation tests with &amp;. A destination whose enum value shares any
        /// bit with it is not sent to the server.
        /// </summary>
        private Location unsavedLocations = (Location)938022;
        /// <summary>
        /// Saved by StartLoading and restored once the loading screen hides after the scene loads.
        /// </summary>
        private ThreadPriority lastPriority;
        private Dictionary<string, Location> ScenesLocation;
        /// <summary>
        /// Filled in Awake. GoToLocation indexes it directly, so a Location without an entry throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Location, LocationInfo> locs;
        /// <summary>
        /// Set to the destination right after a load is started, so during an async load it already
        /// names the new place.
        /// </summary>
        public LocationInfo _currentLocation;
        public LocationInfo currentLocation
        {
            get
            {
                return _currentLocation;
            }
        }
        public City currentCity;
        /// <summary>
        /// Holds one pending callback. InternalOnSceneLoaded runs it and then clears it, and each
        /// GoToLocation call replaces it.
        /// </summary>
        private Action currentCallback;
        /// <summary>
        /// True from StartLoading until InternalOnSceneLoaded. While it is set, GoToLocation does
        /// not navigate.
        /// </summary>
        private bool loading;

        /// <summary>
        /// File names of all build scenes, cached for GoToScene's existence check.
        /// </summary>
        private string[] sceneNames;

        private string currentScene = string.Empty;

        /// <summary>
        /// The first instance registers as Toolbox.scene. Later ones destroy their GameObject and
        /// return before subscribing to sceneLoaded or building the table.
        /// </summary>
        void Awake()
        {
            if (Toolbox.scene == null)
            {
                Toolbox.scene = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            SceneManager.sceneLoaded += OnSceneLoaded;

            locs = new Dictionary<Location, LocationInfo>();

            locs.Add(Location.AirPort, new LocationInfo(Location.AirPort, LocationType.Transportation, Scenes.Airport_001));
            locs.Add(Location.Apartment, new LocationInfo(Location.Apartment, LocationType.Housing, Scenes.Apartment_001));
            locs.Add(Location.BannanaKabanna, new LocationInfo(Location.BannanaKabanna, LocationType.Casino, Scenes.BananaCabana));
            locs.Add(Location.Penthouse, new LocationInfo(Location.Penthouse, LocationType.Social, Scenes.Penthouse));
            locs.Add(Location.ClubHouse, new LocationInfo(Location.ClubHouse, LocationType.Social, Scenes.ClubHouse));
            locs.Add(Location.GameTable, new LocationInfo(Location.GameTable, LocationType.None, Scenes.Table));
            locs.Add(Location.Legacy, new LocationInfo(Location.Legacy, LocationType.Bar, Scenes.Bar));
            locs.Add(Location.TutorialLegacy, new LocationInfo(Location.TutorialLegacy, LocationType.Tutorial, Scenes.Bar));
            locs.Add(Location.Montgomery, new LocationInfo(Location.Montgomery, LocationType.Bar, Scenes.Mongomery));
            locs.Add(Location.Mustang, new LocationInfo(Location.Mustang, LocationType.Bar, Scenes.Mustang));
            locs.Add(Location.ShayGary, new LocationInfo(Location.ShayGary, LocationType.Social, Scenes.ShayGary));
            locs.Add(Location.The8, new LocationInfo(Location.The8, LocationType.Casino, Scenes.Casino8s));
            locs.Add(Location.Winwin, new LocationInfo(Location.Winwin, LocationType.Casino, Scenes.WinWin));
            // None maps to the loading scene. City's entry name is never loaded, because LoadCity
            // picks the scene from the player's current city.
            locs.Add(Location.None, new LocationInfo(Location.None, LocationType.None, Scenes.LoadingScene));
            locs.Add(Location.Login, new LocationInfo(Location.Login, LocationType.None, Scenes.LoginScene));
            locs.Add(Location.GameTutorial, new LocationInfo(Location.GameTutorial, LocationType.Tutorial, Scenes.CardGameScene));
            locs.Add(Location.The8Princeton, new LocationInfo(Location.The8Princeton, LocationType.Casino, Scenes.Casino_the_eight_princeton));
            locs.Add(Location.TrainStation, new LocationInfo(Location.TrainStation, LocationType.Transportation, Scenes.TrainStation));
            locs.Add(Location.DicePalace, new LocationInfo(Location.DicePalace, LocationType.Casino, Scenes.DicePalace));
            locs.Add(Location.City, new LocationInfo(Location.City, LocationType.None, "None"));
            locs.Add(Location.NewYorkTutorial, new LocationInfo(Location.NewYorkTutorial, LocationType.Tutorial, Scenes.NY_NOON));
            locs.Add(Location.Tournament, new LocationInfo(Location.Tournament, LocationType.Social, Scenes.Tournament));


            _currentLocation = locs[Location.None];

            sceneNames = GetAllScenes();
        }

        public void GoToLocation(Location location, Action callback = null)
        {
            GoToLocation(location, false, callback);
        }

        /// <summary>
        /// reload is passed on to LoadCity and GoToScene.
        /// </summary>
        public void GoToLocation(Location location, bool reload, Action callback = null)
        {
            Debug.Log("Going to " + location + ", from " + currentLocation.location);
            if (location != Location.None)
            {
                MixpanelAnalytics.EnterLocation(location.ToString());
            }
            currentCallback = callback;
            // Going to None resets every Toolbox service two frames later, while the loading scene
            // is still loaded by the code below.
            if (location == Location.None)
            {
                StartCoroutine(VCo.WaitForFrames(2, () => {
                    Toolbox.Reset();
                }));
            }
            // While a load is in progress the request is dropped, but its callback runs at once so
            // the caller is still called back.
            if (loading)
            {

                if (currentCallback != null)
                {
                    currentCallback();
                    currentCallback = null;
                }
                return;
            }

            // Throws for a Location that Awake did not add.
            LocationInfo info = locs[location];

            if (info.location == Location.City)
            {
                LoadCity(reload);
            }
            else
            {
                GoToScene(info.sceneName, reload);
            }

            // Any exception here, such as from missing player data, is only logged, so
            // _currentLocation is still updated below.
            try
            {
                PlayerData data = Toolbox.game.playerData;
                // Reports only a real change that is outside the unsavedLocations mask and outside
                // tutorial. The bool sent tells the server whether the destination is a casino.
                if (data.currentLocation != location && (location & unsavedLocations) == 0 && !data.tutorial)
                {
                    Toolbox.network.UpdateLocation(location.ToString(), (info.type == LocationType.Casino), (response) => {
                        if (response.error != ErrorType.ALL_FINE)
                        {
                            Debug.LogError("Faield to update user location: " + response.error + ": " + response.errorMsg);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            _currentLocation = info;
        }

        public void GoToLastLocation(Action callback = null)
        {
            GoToLocation(Toolbox.game.playerData.currentLocation, callback);
        }
        public void GoToLastLocation(bool reload, Action callback = null)
        {
            GoToLocation(Toolbox.game.playerData.currentLocation, reload, callback);
        }
        public void GoToLastCasino(Action callback = null)
        {
            GoToLocation(GameController.Instance.playerData.lastCasino, callback);
        }

        /// <summary>
        /// A name missing from sceneNames loads Scenes.Casino8s instead. The load itself starts
        /// only when the loading screen invokes the delegate.
        /// </summary>
        private void GoToScene(string sceneName, bool reload = false, bool imediate = false)
        {
            string actualSceneName;
            bool found = false;
            for (int i = 0; i < sceneNames.Length; i++)
            {
                if (sceneNames[i] == sceneName)
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                actualSceneName = sceneName;
            }
            else
            {
                actualSceneName = Scenes.Casino8s;
            }

            Toolbox.loading.ShowLoading(delegate {
                StartLoading( actualSceneName );
            });
        }

        void GoToSceneImediate(string sceneName)
        {
            Toolbox.loading.ShowLoading(0, null);
            StartLoading(sceneName);
        }

		/// <summary>
		/// loading becomes true here, not when GoToLocation is called, and the old background
		/// priority is kept for InternalOnSceneLoaded.
		/// </summary>
		void StartLoading(string sceneName)
		{
            lastPriority = Application.backgroundLoadingPriority;
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            SceneManager.LoadSceneAsync(sceneName);
            loading = true;
		}

        /// <summary>
        /// Saves and commits the player's current city in persistent data before loading. It then
        /// writes that city's scene into the _currentLocation struct, leaving the locs entry
        /// unchanged, and loads that scene.
        /// </summary>
        void LoadCity(bool reload)
        {
            GameController.Instance.persistentData.city = GameController.Instance.playerData.currentCity;
            GameController.Instance.persistentData.Commit();
            currentCity = GameController.Instance.persistentData.city;
            switch (GameController.Instance.playerData.currentCity)
            {
                case City.NewYork:
                    _currentLocation.sceneName = Scenes.NY_NOON;
                    break;
                case City.Miami:
                    _currentLocation.sceneName = Scenes.Miami;
                    break;
                case City.LosAngeles:
                    _currentLocation.sceneName = Scenes.LosAngeles;
                    break;
                case City.Princeton:
                    _currentLocation.sceneName = Scenes.Princeton;
                    break;
                case City.SanJose:
                    _currentLocation.sceneName = Scenes.SanJose;
                    break;
            }
            GoToScene(currentLocation.sceneName, reload);
        }

        /// <summary>
        /// Subscribed in Awake, so it runs for every scene load, including loads not started by
        /// this class.
        /// </summary>
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            InternalOnSceneLoaded();
        }

        /// <summary>
        /// The callback runs while loading is still true, so a GoToLocation called from inside it
        /// is dropped and its own callback runs at once.
        /// </summary>
        void InternalOnSceneLoaded()
        {
            BlurFader.UnblurAll(-1);
            GameController.Instance.OnSceneLoaded();
            Toolbox.loading.HideLoading(() => {
                Application.backgroundLoadingPriority = lastPriority;
            });


            if (currentCallback != null)
            {
                currentCallback();
                currentCallback = null;
            }

            loading = false;

            CheckAndSetCityState();
        }

        /// <summary>
        /// Reads the destination that GoToLocation stored. Only arrivals at City, Login or
        /// NewYorkTutorial start a CityController mode.
        /// </summary>
        void CheckAndSetCityState()
        {
            if (currentLocation.location == Location.City)
            {
                CityController.StartAsCity();
            }
            else if (currentLocation.location == Location.Login)
            {
                CityController.StartAsLogin();
            }
            else if (currentLocation.location == Location.NewYorkTutorial)
            {
                CityController.StartAsTutorial();
            }

        }

        /// <summary>
        /// Builds names from build settings paths. For example, "Assets/Scenes/NY001.unity" gives
        /// "NY001", matching the constants in Scenes.
        /// </summary>
        string[] GetAllScenes()
        {
            string[] scenes = new string[SceneManager.sceneCountInBuildSettings];
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                scenes[i] = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
            }
            return scenes;
        }
    }

    /// <summary>
    /// Scene names that GoToScene compares with build scene file names. Bar and Legacy hold the
    /// same name.
    /// </summary>
    public class Scenes
    {
        public const string CardGameScene = "Game";
        public const string CasinoScene = "Casino";
        public const string BananaCabana = "Banana Cabana";
        public const string LoginScene = "Login";
        public const string NY_NIGHT = "Night";
        public const string NY_NOON = "NY001";
        public const string NY_DAWN = "Dawn";
        public const string Apartment_001 = "Apartment_001";
        
        public const string Bar = "Bar_001";
        public const string GameTutorial = "Game Tutorial";
        public const string Airport_001 = "Airport_001";

        public const string Mustang = "Bar_002";
        public const string Legacy = "Bar_001";
        public const string Mongomery = "Bar_003";

        public const string Casino8s = "Casino_NY_the_eight";
        public const string WinWin = "Casino_NY_winwinwin";

        public const string Miami = "Miam001";

        public const string ShayGary = "Shop_shaigeri_market";

        public const string Penthouse = "Club house 002 - party night";
        public const string ClubHouse = "Club Lobby 001";

        public const string LoadingScene = "Loading";

        public const string LosAngeles = "Los Angeles";
        public const string Princeton = "Princeton";
        public const string Casino_the_eight_princeton = "Casino_the_eight_princeton";
        public const string TrainStation = "Train station 01 - victoria jackson";
        public const string DicePalace = "Casino_Dice_Palace";
        public const string SanJose = "San Jose";
        public const string Table = "Table";
        public const string Tournament = "Tournament";
    }
}
