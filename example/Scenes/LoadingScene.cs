// Builds the "Loading" scene: the game's services, kept alive across later loads, and the global
// UI they drive (loading cover, message box, profile and quick blocks, settings, store, level-up popup).
using System.Collections.Generic;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Store;
using Com.SelteTro.Loaded8s.Tournament;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example.Scenes
{
    /// <summary>
    /// Static builder for the loading scene. Build creates the Services object and the global
    /// canvas, fills the canvas through the private builders, then adds the service controllers and
    /// finally the GameController that links them.
    /// </summary>
    public static class LoadingScene
    {
        /// <summary>
        /// Six avatar ids. Each becomes an entry with a sprite of that name and a character model
        /// registered as "Avatars/" plus the id.
        /// </summary>
        public static readonly string[] AvatarIds = { "a1m", "a1f", "a2m", "a2f", "a3m", "a3f" };

        /// <summary>
        /// The UI is built before the controllers. GameController is added last, on the Services
        /// object itself, because it needs references to the network, global UI, settings and
        /// avatar controllers made above.
        /// </summary>
        public static void Build()
        {
            GameObject services = Example.Build.Object("Services");
            // The event system is a child of Services, as are the canvas and every controller
            // object.
            Example.Build.Add<EventSystem>(Example.Build.Object("EventSystem", services.transform));

            // Parenting the canvas under Services ties the global UI to the Services object's
            // lifetime.
            Canvas canvas = Example.Build.Canvas("Global Canvas", services.transform);
            Transform ui = canvas.transform;

            // Loading cover, on top of everything once shown.
            DisappearingUIElement cover = Example.Build.Panel("Loading Cover", ui);
            // The cover holds one fixed label and is handed to the LoadingController below.
            Example.Build.Label("Loading Text", cover.transform, "Loading...");

            // BuildGlobalUI has to run before BuildProfile, whose open button is found by the path
            // "Global UI/Profile Block". BuildStore also needs globalUI for its shop buttons.
            GlobalGuiController globalUI = BuildGlobalUI(ui);
            SettingsController settings = BuildSettings(ui);
            BuildStore(ui, globalUI);
            BuildProfile(ui);
            BuildLevelUp(ui);
            BuildMessageBox(ui);

            // The loading, network, scenes and tournament controllers each get their own child
            // object of Services.
            Example.Build.Add<LoadingController>(Example.Build.Object("Loading", services.transform), l => l.cover = cover);
            NetworkController network = Example.Build.Add<NetworkController>(Example.Build.Object("Network", services.transform));
            Example.Build.Add<SceneController>(Example.Build.Object("Scenes", services.transform));
            // The tournament model and controller share one object.
            GameObject tournament = Example.Build.Object("Tournament", services.transform);
            Example.Build.Add<TournamentModel>(tournament);
            Example.Build.Add<TournamentController>(tournament);

            // The avatar list follows AvatarIds order, and each entry gets a newly built and
            // registered model.
            AvatarController avatars = Example.Build.Add<AvatarController>(Example.Build.Object("Avatars", services.transform), a => {
                a.avatars = new List<AvatarController.MyAvatar>();
                foreach (string id in AvatarIds)
                    a.avatars.Add(new AvatarController.MyAvatar { id = id, sprite = new Sprite { name = id }, prefab = AvatarModel(id) });
            });
            // Team ids start at 1 and index the names at id - 1, so id 1 is "Sharks" with sprite
            // "team1" and id 4 is "Tigers".
            Example.Build.Add<TeamGlobalController>(Example.Build.Object("Teams", services.transform), t => {
                t.teams = new List<TeamGlobalController.TeamInfo>();
                string[] names = { "Sharks", "Eagles", "Wolves", "Tigers" };
                for (int id = 1; id <= names.Length; id++)
                    t.teams.Add(new TeamGlobalController.TeamInfo { id = id, name = names[id - 1], sprite = new Sprite { name = "team" + id } });
            });

            Example.Build.Add<GameController>(services, g => {
                g.networkController = network;
                g.uiController = globalUI;
                g.settingsController = settings;
                g.avatarController = avatars;
            });
        }

        static GlobalGuiController BuildGlobalUI(Transform ui)
        {
            GameObject root = Example.Build.UI("Global UI", ui);
            // The Global UI root carries both a CanvasGroup and a DisappearingUIElement. The
            // profile and quick blocks are its children, while the error and update panels are
            // not.
            Example.Build.Add<CanvasGroup>(root);
            Example.Build.Add<DisappearingUIElement>(root);

            DisappearingUIElement profileBlock = Example.Build.Panel("Profile Block", root.transform);
            // This profile sits on the profile block panel itself. Unlike the game scene's
            // profiles, its experience slider also gets a text label.
            ProfileController profile = Example.Build.Add<ProfileController>(profileBlock.gameObject, p => {
                p.profileBlock = profileBlock.gameObject;
                p.profilePicture = Example.Build.UI<Image>("Profile Picture", profileBlock.transform);
                p.backgroundPicture = Example.Build.UI<Image>("Profile Background", profileBlock.transform);
                p.teamPicture = Example.Build.UI<Image>("Team Picture", profileBlock.transform);
                p.experience = Example.Build.UI<ExperienceSlider>("Experience", profileBlock.transform);
                p.experience.fill = Example.Build.UI<Image>("Experience Fill", p.experience.transform);
                p.experience.text = Example.Build.Label("Experience Text", p.experience.transform);
                p.level = Example.Build.Label("Level", profileBlock.transform);
                p.yonies = Example.Build.Label("Yonies", profileBlock.transform);
                p.displayName = Example.Build.Label("Display Name", profileBlock.transform);
                p.juicePoints = Example.Build.Label("Juice Points", profileBlock.transform);
                p.defaultPic = new Sprite { name = "default" };
                p.maleBackground = new Sprite { name = "male" };
                p.femaleBackground = new Sprite { name = "female" };
            });

            DisappearingUIElement quickBlock = Example.Build.Panel("Quick Block", root.transform);
            // The four quick buttons are kept as GameObjects. Three are given to the
            // GlobalGuiController, and the settings one is only wired below.
            GameObject shop = Example.Build.Button("Shop Button", quickBlock.transform, "Shop").gameObject;
            GameObject city = Example.Build.Button("City Button", quickBlock.transform, "City").gameObject;
            GameObject casino = Example.Build.Button("Casino Button", quickBlock.transform, "Casino").gameObject;
            GameObject settingsButton = Example.Build.Button("Settings Button", quickBlock.transform, "Settings").gameObject;

            // The connection-error and update panels are children of the canvas rather than of
            // Global UI, so hiding the Global UI root leaves them alone.
            DisappearingUIElement connectionError = Example.Build.Panel("Connection Error", ui);
            Example.Build.Label("Connection Error Text", connectionError.transform, "No connection");
            Button tryAgain = Example.Build.Button("Try Again Button", connectionError.transform, "Try again");
            DisappearingUIElement updateVersion = Example.Build.Panel("Update Version", ui);
            Button update = Example.Build.Button("Update Button", updateVersion.transform, "Update");

            // The glow panel and daily-bonus object are created inside the configure callback. The
            // daily bonus is a plain UI object under the quick block, with no Button.
            GlobalGuiController global = Example.Build.Add<GlobalGuiController>(root, g => {
                g.quickBlock = quickBlock;
                g.profileBlock = profileBlock;
                g.glowElement = Example.Build.Panel("Glow", root.transform);
                g.connectionErrorPanel = connectionError;
                g.updateVersionPanel = updateVersion;
                g.shopButton = shop;
                g.playerProfile = profile;
                g.cityButton = city;
                g.casinoButton = casino;
                g.dailyBonus = Example.Build.UI("Daily Bonus Button", quickBlock.transform);
            });
            // The listeners are wired after the controller exists, because they bind its instance
            // methods.
            shop.GetComponent<Button>().onClick.AddPersistentListener(global.OpenGlobalShop);
            city.GetComponent<Button>().onClick.AddPersistentListener(global.ReturnToCity);
            casino.GetComponent<Button>().onClick.AddPersistentListener(global.ReturnToCasino);
            tryAgain.onClick.AddPersistentListener(global.TryAgainClicked);
            update.onClick.AddPersistentListener(global.UpdateVersionClicked);
            // SettingsController.instance is read when the button is clicked, not now, which works
            // even though BuildSettings runs after this method.
            settingsButton.GetComponent<Button>().onClick.AddPersistentListener(() => SettingsController.instance.Open());
            return global;
        }

        static SettingsController BuildSettings(Transform ui)
        {
            GameObject root = Example.Build.UI("Settings", ui);
            // The blocker and the panel container both start inactive. The five panels are
            // children of the container, so they are hidden with it.
            SmartUIElement blocker = Example.Build.UI<SmartUIElement>("Settings Blocker", root.transform);
            blocker.gameObject.SetActive(false);
            SmartUIElement panels = Example.Build.UI<SmartUIElement>("Settings Panels", root.transform);
            panels.gameObject.SetActive(false);

            // Only the main panel passes true as the third argument.
            DisappearingUIElement main = Example.Build.Panel("Settings Main", panels.transform, true);
            DisappearingUIElement video = Example.Build.Panel("Settings Video", panels.transform);
            DisappearingUIElement credits = Example.Build.Panel("Settings Credits", panels.transform);
            DisappearingUIElement languages = Example.Build.Panel("Settings Languages", panels.transform);
            DisappearingUIElement aboutUs = Example.Build.Panel("Settings About Us", panels.transform);

            SettingsController settings = Example.Build.Add<SettingsController>(root, s => {
                // Both mixers are newly constructed and carry only a name.
                s.soundEffectMixer = new AudioMixer { name = "Sound Effects" };
                s.musicMixer = new AudioMixer { name = "Music" };
                s.soundText = Example.Build.Label("Sound State", main.transform);
                s.musicText = Example.Build.Label("Music State", main.transform);
                s.backgroundBlocker = blocker;
                s.panels = panels;
                s.main = main;
                s.video = video;
                s.credits = credits;
                s.languages = languages;
                s.aboutUs = aboutUs;
            });
            // Each main-panel button binds one SettingsController method.
            Example.Build.Button("Sound Button", main.transform, "Sound").onClick.AddPersistentListener(settings.SoundClicked);
            Example.Build.Button("Music Button", main.transform, "Music").onClick.AddPersistentListener(settings.MusicClicked);
            Example.Build.Button("Video Button", main.transform, "Video").onClick.AddPersistentListener(settings.OpenVideoPanel);
            Example.Build.Button("Languages Button", main.transform, "Language").onClick.AddPersistentListener(settings.OpenLanguagePanel);
            Example.Build.Button("About Us Button", main.transform, "About us").onClick.AddPersistentListener(settings.OpenAboutUsPanel);
            Example.Build.Button("Legacy Tutorial Button", main.transform, "Tutorial").onClick.AddPersistentListener(settings.LegacyTutorial);
            Example.Build.Button("Logout Button", main.transform, "Logout").onClick.AddPersistentListener(settings.LogoutClicked);
            Example.Build.Button("Close Settings Button", main.transform, "Close").onClick.AddPersistentListener(settings.Close);

            Example.Build.Button("Background Story Button", video.transform, "Background story").onClick.AddPersistentListener(settings.BackgroundStory);
            Example.Build.Button("Theater Button", video.transform, "Theater").onClick.AddPersistentListener(settings.TheaterClicked);
            // Each Back button passes the panel it leaves to OpenMainPanel.
            Example.Build.Button("Video Back Button", video.transform, "Back").onClick.AddPersistentListener(() => settings.OpenMainPanel(video));

            Example.Build.Button("Terms Button", aboutUs.transform, "Terms of service").onClick.AddPersistentListener(settings.TermsOfServiceClicked);
            Example.Build.Button("Privacy Button", aboutUs.transform, "Privacy policy").onClick.AddPersistentListener(settings.PrivacyPolicyClicked);
            Example.Build.Button("Website Button", aboutUs.transform, "Website").onClick.AddPersistentListener(settings.CyvobexWebsiteClicked);
            Example.Build.Button("Credits Button", aboutUs.transform, "Credits").onClick.AddPersistentListener(settings.OpenCreditsPanel);
            Example.Build.Button("About Us Back Button", aboutUs.transform, "Back").onClick.AddPersistentListener(() => settings.OpenMainPanel(aboutUs));
            Example.Build.Label("Credits Text", credits.transform, "Credits");
            // Credits are reached from About us, and their Back button calls CloseCredits rather
            // than OpenMainPanel.
            Example.Build.Button("Credits Back Button", credits.transform, "Back").onClick.AddPersistentListener(settings.CloseCredits);

            // The language list: a button for each language of the localisation data, copied from
            // the template and named by Populate after the language's English name.
            GameObject list = Example.Build.UI("Language List", languages.transform);
            // The template holds a name label and a flag image. LanguagesList receives it as a
            // GameObject together with the list transform to fill.
            LanguageButton template = Example.Build.UI<LanguageButton>("Language Template", list.transform, b => {
                b.textObj = Example.Build.Label("Language Name", b.transform);
                b.flag = Example.Build.UI<Image>("Flag", b.transform);
            });
            // The Button is added after the template component, and its click calls LanguageClick
            // on the template's own LanguageButton.
            Example.Build.Add<Button>(template.gameObject).onClick.AddPersistentListener(template.LanguageClick);
            // Hidden after wiring, so the template itself never shows in the list.
            template.gameObject.SetActive(false);
            Example.Build.Add<LanguagesList>(languages.gameObject, l => {
                l.template = template.gameObject;
                l.parent = list.transform;
                // Flags are keyed by id, and only "en" and "es" have one.
                l.flagsArray = new[] {
                    new LanguagesList.LanguageFlag { id = "en", sprite = new Sprite { name = "flag_en" } },
                    new LanguagesList.LanguageFlag { id = "es", sprite = new Sprite { name = "flag_es" } }
                };
            });
            Example.Build.Button("Languages Back Button", languages.transform, "Back").onClick.AddPersistentListener(() => settings.OpenMainPanel(languages));

            // The small mute panel beside the settings: its toggle shows the sound and music states.
            Button muteToggle = Example.Build.Button("Mute Toggle Button", root.transform, "Mute");
            GameObject mute = Example.Build.UI("Mute Panel", root.transform);
            // The mute controller sits on the settings root. Its labels are children of the mute
            // panel, which is hidden only after they are created.
            LocalMuteController localMute = Example.Build.Add<LocalMuteController>(root, m => {
                m.mute = mute;
                m.soundText = Example.Build.Label("Mute Sound State", mute.transform);
                m.musicText = Example.Build.Label("Mute Music State", mute.transform);
            });
            mute.SetActive(false);
            // The toggle button stays visible beside the panel it opens.
            muteToggle.onClick.AddPersistentListener(localMute.ToggleBottonClicked);
            Example.Build.Button("Mute Sound Button", mute.transform, "Sound").onClick.AddPersistentListener(localMute.MuteSound);
            Example.Build.Button("Mute Music Button", mute.transform, "Music").onClick.AddPersistentListener(localMute.MuteMusic);
            return settings;
        }

        /// <summary>The store: the global store's list of shops and one shop for each store type
        /// of the init data's items (the tutorial's starter shop, type 5, is opened by the
        /// login path only). Tiles are named "Item ID" once filled, for typed input.</summary>
        static void BuildStore(Transform ui, GlobalGuiController globalUI)
        {
            GameObject root = Example.Build.UI("Store", ui);
            DisappearingUIElement main = Example.Build.Panel("Store Main", root.transform);
            DisappearingUIElement global = Example.Build.Panel("Global Store", main.transform);
            GameObject back = Example.Build.Button("Store Return Button", main.transform, "Back").gameObject;
            // Eight shops whose types are 0 to 7 in list order, so each shop's index in the array
            // equals its type. The avatar shop is type 4.
            var shops = new List<StoreController> {
                Shop<GeneralStore, StoreItemView, DetailedItemView>("Bottles", 0, Currency.Yonies, main.transform),
                Shop<GeneralStore, StoreItemView, DetailedItemView>("Specials", 1, Currency.Yonies, main.transform),
                Shop<GeneralStore, StoreItemView, DetailedItemView>("Hiding", 2, Currency.Yonies, main.transform),
                Shop<CardsStore, CardItemView, DetailedItemView>("Cards", 3, Currency.Yonies, main.transform),
                BuildAvatarStore(main.transform),
                Shop<GeneralStore, StoreItemView, DetailedItemView>("Starter", 5, Currency.Yonies, main.transform),
                Shop<YonisStore, YonisItemView, DetailedYonisView>("Yonis", 6, Currency.RealMoney, main.transform),
                Shop<JuicePointsStore, StoreItemView, DetailedItemView>("Juice Points", 7, Currency.JP, main.transform)
            };
            GlobalStore store = Example.Build.Add<GlobalStore>(root, s => {
                s.mainDUIE = main;
                s.globalStoreDUIE = global;
                s.returnButton = back;
                // The GlobalStore receives the shops as an array in the same order.
                s.storeControllersArray = shops.ToArray();
            });
            back.GetComponent<Button>().onClick.AddPersistentListener(store.CloseStore);
            // Adds one open button per shop to the global list, skipping type 5, the starter shop.
            foreach (StoreController shop in shops)
            {
                // The type is read once here, so each button opens the type its shop had at build
                // time.
                int type = shop.type;
                // The shop component sits on the panel named name + " Store", so "Juice Points
                // Store" becomes "Juice Points" and the button "Open Juice Points Button".
                string name = shop.name.Replace(" Store", "");
                if (type != 5)
                    Example.Build.Button("Open " + name + " Button", global.transform, name).onClick.AddPersistentListener(() => globalUI.OpenSpecificStore(type));
            }
        }

        /// <summary>One shop: its panel, the item template, the detailed view with the buy button,
        /// the button back to the list of shops and the overlay shown while a purchase is sent.</summary>
        static S Shop<S, V, D>(string name, int type, Currency currency, Transform parent)
            where S : StoreController where V : StoreItemView where D : DetailedItemView
        {
            DisappearingUIElement panel = Example.Build.Panel(name + " Store", parent);
            Transform items = Example.Build.UI(name + " Items", panel.transform).transform;
            // The item template holds the image, five state images, a title, a price and the
            // currency suffix.
            V template = Example.Build.UI<V>(name + " Item", items, v => {
                v.itemImage = Example.Build.UI<Image>("Item Image", v.transform);
                v.selected = Example.Build.UI<Image>("Selected", v.transform);
                v.owned = Example.Build.UI<Image>("Owned", v.transform);
                v.notEnough = Example.Build.UI<Image>("Not Enough", v.transform);
                v.yellowBackground = Example.Build.UI<Image>("In Use", v.transform);
                v.bestOfferImg = Example.Build.UI<Image>("Best Offer", v.transform);
                v.title = Example.Build.Label("Item Title", v.transform);
                v.price = Example.Build.Label("Item Price", v.transform);
                v.currency = Suffix(currency);
            });
            // All five state images start hidden, and the template itself is hidden just after.
            foreach (Image state in new[] { template.selected, template.owned, template.notEnough, template.yellowBackground, template.bestOfferImg })
                state.gameObject.SetActive(false);
            // StoreTile goes on the template's object so that it sits beside the StoreItemView it
            // reads.
            Example.Build.Add<StoreTile>(template.gameObject);
            template.gameObject.SetActive(false);
            // The detailed view is a sibling of the items list inside the shop panel. Its Buy
            // button is bound to the shop below.
            D details = Example.Build.UI<D>(name + " Details", panel.transform, d => {
                d.itemImage = Example.Build.UI<Image>(name + " Detail Image", d.transform);
                d.title = Example.Build.Label(name + " Detail Title", d.transform);
                d.price = Example.Build.Label(name + " Detail Price", d.transform);
                d.buyBtn = Example.Build.Button(name + " Buy Button", d.transform, "Buy");
                d.currency = Suffix(currency);
            });
            // The Shops button sits on the shop panel and calls ShopButtonClicked.
            GameObject shops = Example.Build.Button(name + " Shops Button", panel.transform, "Shops").gameObject;
            S shop = Example.Build.Add<S>(panel.gameObject, s => {
                s.type = type;
                s.currency = currency;
                // idToSprite starts as an empty array.
                s.idToSprite = new StoreController.IdToSprite[0];
                s.mainPanel = panel;
                // The overlay is another panel inside the shop panel.
                s.overlay = Example.Build.Panel(name + " Overlay", panel.transform);
                s.templateItemView = template;
                s.detailedItemView = details;
                s.shopButton = shops;
            });
            details.buyBtn.onClick.AddPersistentListener(shop.BuyButtonClicked);
            shops.GetComponent<Button>().onClick.AddPersistentListener(shop.ShopButtonClicked);
            return shop;
        }

        static StoreController BuildAvatarStore(Transform parent)
        {
            AvatarStore shop = Shop<AvatarStore, AvatarItemView, DetailedAvatarView>("Avatars", 4, Currency.JP, parent);
            // The cast holds because this shop was built with DetailedAvatarView as its detail
            // type.
            var details = (DetailedAvatarView)shop.detailedItemView;
            details.selectBtn = Example.Build.Button("Avatars Select Button", details.transform, "Select");
            // The avatar model goes inside the detailed view, on top of what Shop built.
            details.model = CharacterModel("Avatar Model", details.transform);
            // Active, faded out, when the scene loads: the model takes its animator in its first
            // frame, before the store hides it.
            shop.mainPanel.gameObject.SetActive(true);
            // parent is the store's main panel, so both it and this shop's panel end up active.
            parent.gameObject.SetActive(true);
            shop.maleBtn = Example.Build.Button("Male Button", shop.transform, "Male");
            shop.femaleBtn = Example.Build.Button("Female Button", shop.transform, "Female");
            details.selectBtn.onClick.AddPersistentListener(shop.SelectButtonClicked);
            // The two gender buttons call one method, with true for Male and false for Female.
            shop.maleBtn.onClick.AddPersistentListener(() => shop.GenderButtonClicked(true));
            shop.femaleBtn.onClick.AddPersistentListener(() => shop.GenderButtonClicked(false));
            // The bubble is created and registered only when loading that name returns null, so a
            // later call reuses the first bubble.
            if (Resources.Load<CharacterBubble>("Avatar Bubble") == null)
            {
                GameObject bubble = Example.Build.Object("Avatar Bubble");
                Example.Build.Add<CharacterBubble>(bubble, b => {
                    b.level = Example.Build.Label("Bubble Level", bubble.transform);
                    b.displayName = Example.Build.Label("Bubble Name", bubble.transform);
                    b.avatar = Example.Build.UI<Image>("Bubble Avatar", bubble.transform);
                    b.background1 = Example.Build.UI<Image>("Bubble Background 1", bubble.transform);
                    b.background2 = Example.Build.UI<Image>("Bubble Background 2", bubble.transform);
                });
                Resources.Register("Avatar Bubble", bubble);
            }
            return shop;
        }

        /// <summary>A character: its agent and the "Graphic" child with the animator, which
        /// SwapGraphic copies.</summary>
        static Com.SelteTro.Loaded8s.Characters.Character CharacterModel(string name, Transform parent = null)
        {
            // The model's root gets a NavMeshAgent and, last, the Character component. The
            // Animator sits on the "Graphic" child.
            GameObject model = Example.Build.Object(name, parent);
            Example.Build.Add<UnityEngine.AI.NavMeshAgent>(model);
            Example.Build.Add<Animator>(Example.Build.Object("Graphic", model.transform));
            return Example.Build.Add<Com.SelteTro.Loaded8s.Characters.Character>(model);
        }

        /// <summary>An avatar's model, a prefab.</summary>
        static Com.SelteTro.Loaded8s.Characters.Character AvatarModel(string id)
        {
            // The model is created at the scene root, then registered under "Avatars/" + id, for
            // example "Avatars/a1m".
            Com.SelteTro.Loaded8s.Characters.Character model = CharacterModel("Avatar " + id);
            Resources.Register("Avatars/" + id, model.gameObject);
            return model;
        }

        static string Suffix(Currency currency)
        {
            // JP maps to "JP" and RealMoney to "$". Every other currency, Yonies included, maps to
            // "Y".
            return currency == Currency.JP ? "JP" : currency == Currency.RealMoney ? "$" : "Y";
        }

        /// <summary>What the tile's button, wired in the scene, does: a click shows the item in the
        /// detailed view. Once filled, the tile takes its item's name.</summary>
        public class StoreTile : MonoBehaviour, IPointerClickHandler
        {
            /// <summary>
            /// Hands the click to the StoreItemView on the same object, which must be present
            /// there.
            /// </summary>
            public void OnPointerClick(PointerEventData eventData)
            {
                GetComponent<StoreItemView>().ItemClicked();
            }

            /// <summary>
            /// Runs every frame. Until itemData is set, the tile keeps its template name, such as
            /// "Bottles Item".
            /// </summary>
            void LateUpdate()
            {
                StoreItemView view = GetComponent<StoreItemView>();
                // An item with id 12 renames the tile to "Item 12".
                if (view.itemData != null) name = "Item " + view.itemData.id;
            }
        }

        /// <summary>The player's profile (PlayerProfileController), opened by the button on the
        /// global profile block: its info panel and its achievements panel, each sliding in.</summary>
        static void BuildProfile(Transform ui)
        {
            // Inactive until first opened: its button, wired in the scene, turns it on before
            // OpenProfile, so it reads the player data of the signed-in player.
            SlidingUIElement block = Example.Build.UI<SlidingUIElement>("Player Profile", ui, s => {
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });
            ((RectTransform)block.transform).anchoredPosition = new Vector2(0f, -Screen.height);
            // Both sliders are children of the profile block and come from Slider, hidden at
            // start.
            SlidingUIElement infoSlider = Slider("Profile Info Slider", block.transform);
            SlidingUIElement achievementsSlider = Slider("Achievements Slider", block.transform);
            DisappearingUIElement infoPanel = Example.Build.Panel("Profile Info", infoSlider.transform);
            DisappearingUIElement achievementsPanel = Example.Build.Panel("Achievements", achievementsSlider.transform);
            Transform info = infoPanel.transform;
            // ProfileInfo and Achievements both receive the same two panels, the info one and the
            // achievements one.
            Com.SelteTro.Loaded8s.PlayerProfileBlock.ProfileInfo profileInfo = Example.Build.Add<Com.SelteTro.Loaded8s.PlayerProfileBlock.ProfileInfo>(infoPanel.gameObject, p => {
                p.profileInfo = infoPanel;
                p.achievements = achievementsPanel;
                p.displayName = Example.Build.Label("Profile Name", info);
                p.level = Example.Build.Label("Profile Level", info);
                p.avatarModel = CharacterModel("Profile Avatar", info);
                p.teamName = Example.Build.Label("Profile Team", info);
                p.yonis = Example.Build.Label("Profile Yonies", info);
                p.juicePoints = Example.Build.Label("Profile Juice Points", info);
                p.experience = Example.Build.Label("Profile Experience", info);
                p.teamPoints = Example.Build.Label("Profile Team Points", info);
            });
            Com.SelteTro.Loaded8s.PlayerProfileBlock.Achievements achievements = Example.Build.Add<Com.SelteTro.Loaded8s.PlayerProfileBlock.Achievements>(achievementsPanel.gameObject, a => {
                a.profileInfo = infoPanel;
                a.achievements = achievementsPanel;
                a.textA = Example.Build.Label("Achievement Names", achievementsPanel.transform);
                a.textB = Example.Build.Label("Achievement Stars", achievementsPanel.transform);
                a.textC = Example.Build.Label("Achievement Progress", achievementsPanel.transform);
            });
            Com.SelteTro.Loaded8s.PlayerProfileBlock.PlayerProfileController profile = Example.Build.Add<Com.SelteTro.Loaded8s.PlayerProfileBlock.PlayerProfileController>(block.gameObject, p => {
                p.profileBlock = block;
                p.profileInfo = infoSlider;
                p.achievements = achievementsSlider;
                // The data controllers are listed with the info panel first and achievements
                // second.
                p.data = new Com.SelteTro.Loaded8s.PlayerProfileBlock.DataController[] { profileInfo, achievements };
            });
            // The three buttons on the block call the profile controller's methods.
            Example.Build.Button("Profile Info Button", block.transform, "Profile").onClick.AddPersistentListener(profile.PlayerProfileClicked);
            Example.Build.Button("Achievements Button", block.transform, "Achievements").onClick.AddPersistentListener(profile.AchievementsClicked);
            Example.Build.Button("Close Profile Button", block.transform, "Close").onClick.AddPersistentListener(profile.CloseProfile);
            // Both panels active and faded out, so the avatar model finds its graphic.
            infoPanel.gameObject.SetActive(true);
            achievementsPanel.gameObject.SetActive(true);
            // Found by path under the canvas, so it relies on BuildGlobalUI having made "Global
            // UI/Profile Block".
            Button open = Example.Build.Button("Open Profile Button", ui.Find("Global UI/Profile Block"), "Profile");
            // Listeners run in the order added, so the block is activated before OpenProfile is
            // called.
            open.onClick.AddPersistentListener(() => block.gameObject.SetActive(true));
            open.onClick.AddPersistentListener(profile.OpenProfile);
            // The block is deactivated only after all its children and listeners exist.
            block.gameObject.SetActive(false);
        }

        /// <summary>A panel parked below its parent at the start, sliding up into place.</summary>
        static SlidingUIElement Slider(string name, Transform parent)
        {
            // Each slider is sized to the full screen at build time, hidden at start, and hides
            // toward the bottom.
            return Example.Build.UI<SlidingUIElement>(name, parent, s => {
                ((RectTransform)s.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
                s.hideOnStart = true;
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });
        }

        /// <summary>The level-up popup: LevelUpUI, on an object that stays active, shows its panel
        /// with the new level whenever the player data arrives with the level-up flag set.</summary>
        static void BuildLevelUp(Transform ui)
        {
            // LevelUpUI sits on the outer object while the panel it shows is a child.
            GameObject levelUp = Example.Build.UI("Level Up Popup", ui);
            DisappearingUIElement panel = Example.Build.Panel("Level Up Popup Panel", levelUp.transform);
            // The panel starts at half scale. scaleTo is 1, its full size, reached through the
            // ScalingUIElement on the panel.
            panel.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            Example.Build.Label("Level Up Popup Title", panel.transform, "Level up!");
            Example.Build.Add<LevelUpUI>(levelUp, l => {
                l.duie = panel;
                l.scaler = Example.Build.Add<ScalingUIElement>(panel.gameObject);
                l.levelText = Example.Build.Label("Level Up Popup Level", panel.transform);
                l.scaleTo = 1f;
            });
        }

        static void BuildMessageBox(Transform ui)
        {
            // The blocker starts inactive and is a sibling of the box under the canvas, not its
            // child.
            RectTransform blocker = (RectTransform)Example.Build.UI("Message Blocker", ui).transform;
            blocker.gameObject.SetActive(false);
            GameObject box = Example.Build.UI("Message Box", ui);
            SlidingUIElement slider = Example.Build.Add<SlidingUIElement>(box, s => {
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });
            ((RectTransform)box.transform).anchoredPosition = new Vector2(0f, -Screen.height);
            HorizontalLayoutGroup layout = Example.Build.UI<HorizontalLayoutGroup>("Message Buttons", box.transform);
            MessageController message = Example.Build.Add<MessageController>(box, m => {
                m.textBox = Example.Build.Label("Message Text", box.transform);
                // The three buttons start with empty labels and sit in one horizontal layout.
                m.positiveButton = Example.Build.Button("Positive Button", layout.transform, "");
                m.negativeButton = Example.Build.Button("Negative Button", layout.transform, "");
                m.ambiguousbutton = Example.Build.Button("Ambiguous Button", layout.transform, "");
                m.layout = layout;
                m.uiBlocker = blocker;
            });
            // All three buttons also call Close, so any choice shuts the box.
            foreach (Button b in new[] { message.positiveButton, message.negativeButton, message.ambiguousbutton })
                b.onClick.AddPersistentListener(message.Close);
            // A click on the blocker outside the box calls DirectClick.
            Example.Build.Add<Button>(blocker.gameObject).onClick.AddPersistentListener(message.DirectClick);
        }
    }
}
