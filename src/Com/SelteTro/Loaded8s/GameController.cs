/*
 * Acts as the game's core service. Awake decides which instance survives and registers it in
 * Toolbox.game. Start waits for the network and requests the init data, and OnInitData turns that
 * data into the level table, card masks and store lists before opening the login. UpdatePlayerData
 * keeps the shared PlayerData and the global UI in step with each server answer. GoToTable stores
 * the table choice that GoToSameTable and GetTableNetworkData read back later. Actions queued by
 * DoOnGameReset run once, on the next ResetGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.SelteTro.Loaded8s.Store;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// The game's core service: registers itself as Toolbox.game, keeps the service objects of the
    /// loading scene alive across scene loads, fetches the init data and then goes to the login.
    /// </summary>
    public class GameController : MonoBehaviour, IGameController
    {
        /// <summary>
        /// OnInitData casts the init data's numeric item type straight to this enum, so the order
        /// sets the values: 0 BOTTLE, 1 SPECIAL, 2 HIDING.
        /// </summary>
        public enum ITEM_TYPE
        {
            BOTTLE,
            SPECIAL,
            HIDING
        }

        public class StoreItem
        {
            public string id;
            public ITEM_TYPE type;
            public string description;
        }

        public static GameController Instance;
        public static bool testing;

        public NetworkController networkController;
        public GlobalGuiController uiController;
        public SettingsController settingsController;
        public AvatarController avatarController;
        public IAPController IAPController;

        /// <summary>
        /// Written by GoToTable before the server request, so a failed request still leaves it set
        /// for GoToSameTable.
        /// </summary>
        public int tableCost;
        public SceneController.DayTime currentDayTime = SceneController.DayTime.DAY;

        private PlayerData _playerData;
        private InitDataResponse _initData;
        private bool _initDataRetreived;
        private List<StoreItemData> _storeItemsData = new List<StoreItemData>();
        /// <summary>
        /// Maps a card name to a bit mask parsed from the init data's string values; entries that
        /// do not parse as a long are left out.
        /// </summary>
        private Dictionary<string, long> _cards = new Dictionary<string, long>();
        private Action onGameReset;
        private GameLocation tableLocation;

        public List<StoreItem> storeItems = new List<StoreItem>();
        /// <summary>
        /// Experience needed for each level, indexed by level; while it is empty, GetMaxExp gives
        /// 0.
        /// </summary>
        public int[] expData = new int[0];

        public PlayerData playerData { get { return _playerData; } }
        public bool initDataRetreived { get { return _initDataRetreived; } }
        public InitDataResponse initData { get { return _initData; } }
        public Action onPlayerDataUpdated { get; set; }
        public List<StoreItemData> storeItemsData { get { return _storeItemsData; } }
        public Dictionary<string, long> cards { get { return _cards; } }
        public PersistentData persistentData { get { return PersistentData.instance; } }

        public string appLinkInStore
        {
            get
            {
                // Null until the init data has arrived; after that the iPhone player gets the
                // Apple link and every other platform the Google one.
                if (_initData == null) return null;
                return Application.platform == RuntimePlatform.IPhonePlayer ? _initData.appleLink : _initData.googleLink;
            }
        }

        void Awake()
        {
            // The services of an earlier start stay alive until the game has been reset; a new
            // loading scene then takes their place.
            if (Toolbox.game != null)
            {
                // A core service is already registered, so only this new object is removed and the
                // running service stays.
                Destroy(gameObject);
                return;
            }
            if (Instance != null)
            {
                // An Instance left over without a Toolbox.game registration is replaced: its whole
                // root is destroyed, with the service objects under it.
                Destroy(Instance.transform.root.gameObject);
            }
            Instance = this;
            Toolbox.game = this;
            // The root is kept rather than this object, because DontDestroyOnLoad works on root
            // objects and the other services live under this root.
            DontDestroyOnLoad(transform.root.gameObject);
            IAPController = new IAPController();
            // The language chosen in the settings (LanguageButton) holds from the start on.
            if (persistentData.language != null) SmartLocalization.LanguageManager.Instance.ChangeLanguage(persistentData.language);
        }

        void Start()
        {
            if (Instance != this) return;
            Toolbox.WaitForNetwork(() => {
                Toolbox.network.GetInitData(OnInitData);
            });
        }

        void OnInitData(InitDataResponse res)
        {
            if (res.error != ErrorType.ALL_FINE)
            {
                Debug.LogError("Failed to get the init data: " + res.error + ": " + res.errorMsg);
                uiController.OpenConnectionError();
                return;
            }
            _initData = res;

            expData = new int[0];
            if (res.expData != null)
            {
                foreach (InitDataResponse.ExpData e in res.expData)
                {
                    // Grows the table to fit the highest level seen. For example, levels 0, 1 and
                    // 3 give a length of 4, and level 2 stays 0.
                    if (e.lvl >= expData.Length) Array.Resize(ref expData, e.lvl + 1);
                    expData[e.lvl] = e.exp;
                }
            }

            _cards.Clear();
            if (res.cards != null)
            {
                foreach (KeyValuePair<string, string> card in res.cards)
                {
                    long mask;
                    if (long.TryParse(card.Value, out mask)) _cards[card.Key] = mask;
                }
            }

            _storeItemsData.Clear();
            storeItems.Clear();
            if (res.items != null)
            {
                foreach (InitDataResponse.ItemData item in res.items)
                {
                    _storeItemsData.Add(new StoreItemData(item.cost, item.type, item.description, item.iconName, item.id, item.realCost, item.bestOffer));
                    // Each item goes into both lists at the same index, so storeItemsData[i] and
                    // storeItems[i] describe the same item.
                    storeItems.Add(new StoreItem { id = item.id, type = (ITEM_TYPE)item.type, description = item.description });
                }
            }

            _initDataRetreived = true;
            Toolbox.WaitForScene(() => {
                Toolbox.scene.GoToLocation(Location.Login);
            });
        }

        public int GetMaxExp(int lvl)
        {
            if (expData.Length == 0) return 0;
            // A level outside the table uses the nearest end: with 4 entries, level 7 reads
            // expData[3] and level -1 reads expData[0].
            return expData[Mathf.Clamp(lvl, 0, expData.Length - 1)];
        }

        public void UpdatePlayerData(PlayerDataResponse res)
        {
            // Created on the first server answer; later answers update the same object, so holders
            // of playerData see the new values.
            if (_playerData == null) _playerData = new PlayerData();
            _playerData.UpdateData(res);

            if (uiController != null)
            {
                // The UI reads the gender from the avatar id's last letter, the same rule
                // AvatarController uses.
                uiController.UpdateUI(_playerData.displayName, _playerData.experience, GetMaxExp(_playerData.level),
                    _playerData.level, _playerData.myYonies, _playerData.juicePoints,
                    AvatarController.Instance.GetSprite(_playerData.avatar), _playerData.avatar.EndsWith("m"),
                    TeamGlobalController.Instance.GetTeamSprite(_playerData.teamId));
            }

            if (onPlayerDataUpdated != null) onPlayerDataUpdated();
        }

        public void DoOnGameReset(Action action)
        {
            onGameReset += action;
        }

        public void ResetGame()
        {
            // The actions are taken and cleared before they run, so each one runs once, and any
            // action registered while they run waits for the next reset.
            Action actions = onGameReset;
            onGameReset = null;
            if (actions != null) actions();
        }

        public void OnSceneLoaded()
        {
            // The local clock hour picks the time of day: 0–5 and 20–23 give NIGHT, 6–8 DAWN, and
            // 9–19 DAY. For example, hour 7 gives DAWN and hour 20 gives NIGHT.
            int hour = DateTime.Now.Hour;
            currentDayTime = hour < 6 || hour >= 20 ? SceneController.DayTime.NIGHT
                : hour < 9 ? SceneController.DayTime.DAWN : SceneController.DayTime.DAY;
        }

        /// <summary>
        /// Asks the server for a table, then loads the table scene, which reads the table through
        /// GetTableNetworkData.
        /// </summary>
        public void GoToTable(GameLocation location, int cost)
        {
            // Stored before the request so that the table scene, through GetTableNetworkData, and
            // GoToSameTable can find the choice.
            tableLocation = location;
            tableCost = cost;
            Toolbox.network.GetServer((res) => {
                if (res.error != ErrorType.ALL_FINE)
                {
                    Toolbox.message.OK("failed-connect");
                    return;
                }
                Toolbox.scene.GoToLocation(Location.GameTable, true);
            });
        }

        public void GoToSameTable()
        {
            GoToTable(tableLocation, tableCost);
        }

        public void GetTableNetworkData(out GameLocation loc, out int cost, out string ip, out int port, out string token)
        {
            loc = tableLocation;
            cost = tableCost;
            ip = Toolbox.network.serverIp;
            port = Toolbox.network.port;
            token = Toolbox.network.gameToken;
        }
    }
}
