// Builds the "Loading" scene: the game's services, kept alive across later loads, and the global
// UI they drive (loading cover, message box, profile and quick blocks, settings, store).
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
    public static class LoadingScene
    {
        public static readonly string[] AvatarIds = { "a1m", "a1f", "a2m", "a2f", "a3m", "a3f" };

        public static void Build()
        {
            GameObject services = Example.Build.Object("Services");
            Example.Build.Add<EventSystem>(Example.Build.Object("EventSystem", services.transform));

            Canvas canvas = Example.Build.Canvas("Global Canvas", services.transform);
            Transform ui = canvas.transform;

            // Loading cover, on top of everything once shown.
            DisappearingUIElement cover = Example.Build.Panel("Loading Cover", ui);
            Example.Build.Label("Loading Text", cover.transform, "Loading...");

            GlobalGuiController globalUI = BuildGlobalUI(ui);
            SettingsController settings = BuildSettings(ui);
            BuildStore(ui);
            BuildMessageBox(ui);

            Example.Build.Add<LoadingController>(Example.Build.Object("Loading", services.transform), l => l.cover = cover);
            NetworkController network = Example.Build.Add<NetworkController>(Example.Build.Object("Network", services.transform));
            Example.Build.Add<SceneController>(Example.Build.Object("Scenes", services.transform));
            GameObject tournament = Example.Build.Object("Tournament", services.transform);
            Example.Build.Add<TournamentModel>(tournament);
            Example.Build.Add<TournamentController>(tournament);

            AvatarController avatars = Example.Build.Add<AvatarController>(Example.Build.Object("Avatars", services.transform), a => {
                a.avatars = new List<AvatarController.MyAvatar>();
                foreach (string id in AvatarIds)
                    a.avatars.Add(new AvatarController.MyAvatar { id = id, sprite = new Sprite { name = id } });
            });
            Example.Build.Add<TeamGlobalController>(Example.Build.Object("Teams", services.transform), t => {
                t.teams = new List<TeamGlobalController.TeamInfo>();
                for (int id = 1; id <= 8; id++)
                    t.teams.Add(new TeamGlobalController.TeamInfo { id = id, name = "Team " + id, sprite = new Sprite { name = "team" + id } });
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
            Example.Build.Add<CanvasGroup>(root);
            Example.Build.Add<DisappearingUIElement>(root);

            DisappearingUIElement profileBlock = Example.Build.Panel("Profile Block", root.transform);
            ProfileController profile = Example.Build.Add<ProfileController>(profileBlock.gameObject, p => {
                p.profileBlock = profileBlock.gameObject;
                p.profilePicture = Example.Build.UI<Image>("Profile Picture", profileBlock.transform);
                p.backgroundPicture = Example.Build.UI<Image>("Profile Background", profileBlock.transform);
                p.teamPicture = Example.Build.UI<Image>("Team Picture", profileBlock.transform);
                p.experience = Example.Build.UI<ExperienceSlider>("Experience", profileBlock.transform);
                p.experience.fill = Example.Build.UI<Image>("Experience Fill", p.experience.transform);
                p.level = Example.Build.Label("Level", profileBlock.transform);
                p.yonies = Example.Build.Label("Yonies", profileBlock.transform);
                p.displayName = Example.Build.Label("Display Name", profileBlock.transform);
                p.juicePoints = Example.Build.Label("Juice Points", profileBlock.transform);
                p.defaultPic = new Sprite { name = "default" };
                p.maleBackground = new Sprite { name = "male" };
                p.femaleBackground = new Sprite { name = "female" };
            });

            DisappearingUIElement quickBlock = Example.Build.Panel("Quick Block", root.transform);
            GameObject shop = Example.Build.Button("Shop Button", quickBlock.transform, "Shop").gameObject;
            GameObject city = Example.Build.Button("City Button", quickBlock.transform, "City").gameObject;
            GameObject casino = Example.Build.Button("Casino Button", quickBlock.transform, "Casino").gameObject;
            GameObject settingsButton = Example.Build.Button("Settings Button", quickBlock.transform, "Settings").gameObject;

            DisappearingUIElement connectionError = Example.Build.Panel("Connection Error", ui);
            Example.Build.Label("Connection Error Text", connectionError.transform, "No connection");
            Button tryAgain = Example.Build.Button("Try Again Button", connectionError.transform, "Try again");
            DisappearingUIElement updateVersion = Example.Build.Panel("Update Version", ui);
            Button update = Example.Build.Button("Update Button", updateVersion.transform, "Update");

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
            shop.GetComponent<Button>().onClick.AddPersistentListener(global.OpenGlobalShop);
            city.GetComponent<Button>().onClick.AddPersistentListener(global.ReturnToCity);
            casino.GetComponent<Button>().onClick.AddPersistentListener(global.ReturnToCasino);
            tryAgain.onClick.AddPersistentListener(global.TryAgainClicked);
            update.onClick.AddPersistentListener(global.UpdateVersionClicked);
            settingsButton.GetComponent<Button>().onClick.AddPersistentListener(() => SettingsController.instance.Open());
            return global;
        }

        static SettingsController BuildSettings(Transform ui)
        {
            GameObject root = Example.Build.UI("Settings", ui);
            SmartUIElement blocker = Example.Build.UI<SmartUIElement>("Settings Blocker", root.transform);
            blocker.gameObject.SetActive(false);
            SmartUIElement panels = Example.Build.UI<SmartUIElement>("Settings Panels", root.transform);
            panels.gameObject.SetActive(false);

            DisappearingUIElement main = Example.Build.Panel("Settings Main", panels.transform, true);
            DisappearingUIElement video = Example.Build.Panel("Settings Video", panels.transform);
            DisappearingUIElement credits = Example.Build.Panel("Settings Credits", panels.transform);
            DisappearingUIElement languages = Example.Build.Panel("Settings Languages", panels.transform);
            DisappearingUIElement aboutUs = Example.Build.Panel("Settings About Us", panels.transform);

            SettingsController settings = Example.Build.Add<SettingsController>(root, s => {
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
            Example.Build.Button("Sound Button", main.transform, "Sound").onClick.AddPersistentListener(settings.SoundClicked);
            Example.Build.Button("Music Button", main.transform, "Music").onClick.AddPersistentListener(settings.MusicClicked);
            Example.Build.Button("Logout Button", main.transform, "Logout").onClick.AddPersistentListener(settings.LogoutClicked);
            Example.Build.Button("Close Settings Button", main.transform, "Close").onClick.AddPersistentListener(settings.Close);
            return settings;
        }

        static void BuildStore(Transform ui)
        {
            GameObject root = Example.Build.UI("Store", ui);
            DisappearingUIElement main = Example.Build.Panel("Store Main", root.transform);
            DisappearingUIElement global = Example.Build.Panel("Global Store", main.transform);
            GameObject back = Example.Build.Button("Store Return Button", main.transform, "Back").gameObject;
            GlobalStore store = Example.Build.Add<GlobalStore>(root, s => {
                s.mainDUIE = main;
                s.globalStoreDUIE = global;
                s.returnButton = back;
                s.storeControllersArray = new StoreController[0];
            });
            back.GetComponent<Button>().onClick.AddPersistentListener(store.CloseStore);
        }

        static void BuildMessageBox(Transform ui)
        {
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
                m.positiveButton = Example.Build.Button("Positive Button", layout.transform, "");
                m.negativeButton = Example.Build.Button("Negative Button", layout.transform, "");
                m.ambiguousbutton = Example.Build.Button("Ambiguous Button", layout.transform, "");
                m.layout = layout;
                m.uiBlocker = blocker;
            });
            foreach (Button b in new[] { message.positiveButton, message.negativeButton, message.ambiguousbutton })
                b.onClick.AddPersistentListener(message.Close);
            Example.Build.Add<Button>(blocker.gameObject).onClick.AddPersistentListener(message.DirectClick);
        }
    }
}
