/*
 * A singleton for the city scene. It starts the scene in login, city or tutorial mode and maps
 * each Location to its locked and unlocked icons. The static StartAs methods may be called before
 * an instance exists. The request is then stored and run from Awake once the first instance
 * registers, and any later instance destroys its own GameObject. City mode chooses between three
 * setups: the tutorial tripod and hand, the level-up dispatcher with a server reset of the flag,
 * or the normal dispatcher with the daily bonus and a possible redirect to team selection. The
 * ChangeUIStatus methods pass a status on to the global UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s {
    public class CityController : MonoBehaviour {
        [System.Serializable]
        public class LocationData {
            public Location name;
            public Sprite unlocked;
            public Sprite locked;

            public Sprite GetImg(bool isLocked) {
                if (isLocked) {
                    return locked;
                }

                return unlocked;
            }
        }

        public ImageLocationCrossReference locations;
        /// <summary>
        /// Built in Awake from the locations asset and keyed by each entry's Location.
        /// </summary>
        Dictionary<Location, LocationData> iconsDict;

        public Camera tempCamera;

        public GameObject hand;
        public GameObject tripodMain;
        public GameObject tripotTemp;
        public GameObject dispatcherNY;
        public GameObject dispatcherLevelUp;
        public GameObject dispatcherFlyBy;
        public Text levelUpText;

        public LoginController loginController;
        public GameObject cityLocations;

        /// <summary>
        /// Set by the first instance's Awake and cleared in that instance's OnDestroy.
        /// </summary>
        static CityController _instance;
        public static CityController instance {
            get {
                return _instance;
            }
        }

        /// <summary>
        /// A start request made before any instance exists is stored here; Awake runs it and
        /// clears it.
        /// </summary>
        static System.Action setCityState;
        
        /// <summary>
        /// Each early call overwrites setCityState, so only the last request is kept. Example:
        /// StartAsCity and then StartAsLogin, both before Awake, means only login runs.
        /// </summary>
        public static void StartAsLogin() {
            if (_instance == null) {
                setCityState = StartAsLogin;
            } else {
                Debug.Log("setCityState:" + _instance.name);
                _instance.InternalStartAsLogin();
            }
        }
        
        public static void StartAsCity() {
            if (_instance == null) {
                setCityState = StartAsCity;
            } else {
                _instance.InternalStartAsCity();
            }
        }

        public static void StartAsTutorial() {
            if (_instance == null) {
                setCityState = StartAsTutorial;
            } else {
                _instance.InternalStartAsTutorial();
            }
        }

        public AudioSource cityAudio;

        void Awake()
        {
            if (_instance == null)
            {
                // The instance is assigned before the stored request runs, so the stored StartAs
                // method takes the instance branch instead of storing itself again.
                _instance = this;

                if (setCityState != null) {
                    setCityState();
                    setCityState = null;
                }
            }
            else
                Destroy(gameObject);

            // Runs for every Awake, including a duplicate that is about to be destroyed.
            SetIconsDict();
        }

        void OnDestroy()
        {
            Debug.Log("Destroying: " + name);

            // Only the registered instance clears the field, so a destroyed duplicate leaves the
            // singleton in place.
            if (_instance == this)
                _instance = null;
        }

        void SetIconsDict()
        {
            iconsDict = new Dictionary<Location, LocationData>();

            // Dictionary.Add throws on a repeated key, so two asset entries with the same Location
            // make Awake throw at the second one.
            foreach (LocationData data in locations.locationArray)
                iconsDict.Add(data.name, data);
        }

        /// <summary>
        /// Returns null, and logs it, for a Location with no entry.
        /// </summary>
        public Sprite GetImg(Location name, bool locked)
        {
            if (iconsDict.ContainsKey(name))
                return iconsDict[name].GetImg(locked);
            else {
                Debug.Log("GetImg, " + name + " doesn't exist");
                return null;
            }
        }

        public void ChangeUIStatusON() {
            Toolbox.globalUI.ChangeUIStatus(UIStatus.ON);
        }

        public void ChangeUIStatusOFF() {
            Toolbox.globalUI.ChangeUIStatus(UIStatus.OFF);
        }

        public void ChangeUIStatusPROFILE() {
            Toolbox.globalUI.ChangeUIStatus(UIStatus.PROFILE);
        }

        public void ChangeUIStatusQUICK() {
            Toolbox.globalUI.ChangeUIStatus(UIStatus.QUICK);
        }

        private void InternalStartAsLogin() {
            cityLocations.SetActive(false);
            loginController.Open();
        }

        private void InternalStartAsCity() {
            if(cityAudio != null) {
                cityAudio.gameObject.SetActive(true);
            }
            cityLocations.SetActive(true);

            // Tutorial players see the temporary tripod and the hand, and no dispatcher.
            if (Toolbox.game.playerData.tutorial) {
                tripotTemp.SetActive(true);
                tripodMain.SetActive(false);
                hand.SetActive(true);
            } else {
                // At NewYorkTutorial neither dispatcher starts.
                if (Toolbox.scene.currentLocation.location != Location.NewYorkTutorial) {
                    // A pending level-up takes priority. The daily bonus and team selection run
                    // only on the normal branch.
                    if (Toolbox.game.playerData.levelUp) {
                        if (dispatcherLevelUp != null) {
                            levelUpText.text = Toolbox.game.playerData.level.ToString();
                            dispatcherLevelUp.SetActive(true);
                            // Asks the server to clear the level-up flag. Only token and network
                            // errors show a message, and other error types are ignored.
                            Toolbox.network.ResetLevelUp(res => {
                                switch (res.error) {
                                    case ErrorType.ALL_FINE:
                                        break;
                                    case ErrorType.PERLIMINARY:
                                        Toolbox.message.OK("no-token");
                                        break;
                                    case ErrorType.NETWORK:
                                        Toolbox.message.OK("network-error-1");
                                        Debug.Log("Network error occured during attampt to register, try again later");
                                        break;
                                }
                            });
                        }
                    } else {
                        if (dispatcherNY != null) {
                            dispatcherNY.SetActive(true);

                            // The bonus is shown before SelectTeam, which may move the player on
                            // to another location.
                            if (Toolbox.game.playerData.eligableForBonus) {
                                Toolbox.globalUI.ShowDailyBonus();
                            }

                            SelectTeam();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tutorial mode turns on only the audio, the city locations and the fly-by dispatcher.
        /// </summary>
        public void InternalStartAsTutorial() {
            if (cityAudio != null) {
                cityAudio.gameObject.SetActive(true);
            }
            cityLocations.SetActive(true);

            dispatcherFlyBy.SetActive(true);     
        }

        public void SelectTeam() {
            // All three must hold. Example: level 15, teamId 0 and a non-guest login go to
            // ClubHouse, while level 14 or a guest stays.
            if (Toolbox.game.playerData.level >= 15 && Toolbox.game.playerData.teamId == 0 && PersistentData.instance.loginType != PersistentData.LoginType.GUEST) {
                Toolbox.scene.GoToLocation(Location.ClubHouse);
            }
        }
    }
}
