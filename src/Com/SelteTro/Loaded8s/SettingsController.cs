using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

#if FB
using Facebook.Unity;
#endif



namespace Com.SelteTro.Loaded8s
{
    public class SettingsController : MonoBehaviour, ISettingsController
    {
		private static SettingsController _instance;
		public static SettingsController instance
		{
			get
			{
				return _instance;
			}
        }

        public UnityEngine.Audio.AudioMixer soundEffectMixer;
        public UnityEngine.Audio.AudioMixer musicMixer;
        public UnityEngine.UI.Text soundText;
        public UnityEngine.UI.Text musicText;
        public SmartUIElement backgroundBlocker;
        public SmartUIElement panels;
        public DisappearingUIElement main;
        public DisappearingUIElement video;
        public DisappearingUIElement credits;
        public DisappearingUIElement languages;
        public DisappearingUIElement aboutUs;

		PersistentData persistentData;

		void Awake()
		{
            if(_instance == null)
            {
                _instance = this;
                Toolbox.settings = this;
            }
            else
            {
                return;
            }
		}
        void Start()
        {
            if(_instance == this)
            {
                Toolbox.game.DoOnGameReset(() => {
                    _instance = null;
                });
            }
            persistentData = PersistentData.instance;
            StartCoroutine(VCo.WaitForFrames(10, Init));
        }
		public void Init()
		{
			SetupMusic ();
			SetupSound ();
		}
        public bool ToggleMusic()
        {
            persistentData.music = !persistentData.music;
            SetupMusic();
            return persistentData.music;
        }
        void SetupMusic()
        {
            musicMixer.SetFloat("Volume", persistentData.music ? 0 : -80);
            musicText.text = persistentData.music ? LanguageManager.Instance.GetTextValue("on") : LanguageManager.Instance.GetTextValue("off");
            musicText.color = persistentData.music ? Color.green : Color.red;
        }

        public bool ToggleSound()
        {
            persistentData.sound = !persistentData.sound;
            SetupSound();
            return persistentData.sound;
        }
        void SetupSound()
        {
            soundEffectMixer.SetFloat("Volume", persistentData.sound ? 0 : -80);
            soundText.text = persistentData.sound ? LanguageManager.Instance.GetTextValue("on") : LanguageManager.Instance.GetTextValue("off");
            soundText.color = persistentData.sound ? Color.green : Color.red;
        }

        public void GetAudioState(out bool music, out bool sound)
        {
            music = persistentData.music;
            sound = persistentData.sound;
        }
        

        public void LegacyTutorial()
        {
            MixpanelAnalytics.Watch("Legacy Tutorial");
            Toolbox.scene.GoToLocation(Location.TutorialLegacy, null);
            Close();
        }

		public void BackgroundStory()
		{
            MixpanelAnalytics.Watch("BackgroundStory");
            MovieController.RunTurtleMovie();
		}

		public void TournamentCutscene()
		{
            MixpanelAnalytics.Watch("Tournament");
            Toolbox.scene.GoToLocation(Location.Penthouse, null);
			Close();
		}

		public void Open()
		{
			backgroundBlocker.ComeIn ();
			panels.ComeIn ();
			Init ();
		}

		public void Close()
		{
			persistentData.Commit();
			backgroundBlocker.GetOut ();
			panels.GetOut ();
		}

		public void SoundClicked(){
			MixpanelAnalytics.Sound (!persistentData.sound);
			ToggleSound ();
		}

		public void MusicClicked(){
			MixpanelAnalytics.Music (!persistentData.music);
			ToggleMusic ();
		}

		public void LogoutClicked()
		{
            MessageController.PositiveNegativeDialog("leave", "no", "yes", null, Logout );
        }

		public void Logout()
		{
            switch (persistentData.loginType)
            {
                case PersistentData.LoginType.FACEBOOK:

                    FacebookController.instance.Logout();
                    break;
                case PersistentData.LoginType.GOOGLEPLUS:
                    GoogleController.instance.Logout();
                    break;
                default:
                    break;
            }

            persistentData.loginType = PersistentData.LoginType.STANDARD;
            persistentData.password = null;
            persistentData.Commit();

            Toolbox.scene.GoToLocation(Location.None, null);
		}

        [ContextMenu("Reset Game")]
        public void ResetGame()
        {
            Toolbox.scene.GoToLocation(Location.None, null);
        }

		public void TheaterClicked()
		{
            MovieController.RunTurtleMovie();
		}

		public void TermsOfServiceClicked()
		{
            MixpanelAnalytics.Link("TermsOfService");
			Application.OpenURL("https://www.studio.example/terms-of-service");
		}

		public void PrivacyPolicyClicked()
		{
            MixpanelAnalytics.Link("PrivacyPolicy");
			Application.OpenURL("https://www.studio.example/copy-of-terms-of-service");
		}

		public void CyvobexWebsiteClicked()
		{
            MixpanelAnalytics.Link("CyvobexWebsite");
			Application.OpenURL("https://www.studio.example/");
		}

		public void OpenLanguagePanel()
		{
			main.Transition (languages, null);
		}
		public void OpenVideoPanel()
		{
			main.Transition (video, null);
		}
		public void OpenAboutUsPanel()
		{
			main.Transition (aboutUs, null);
		}
		public void OpenCreditsPanel()
		{
			main.Transition (credits, null);
		}
        public void CloseCredits()
        {
            credits.Transition( aboutUs, null );
        }
		public void OpenMainPanel(DisappearingUIElement panel)
		{
			panel.Transition (main, Init, null);
		}
    }
}
