/*
 * Drives the global overlay UI: a profile block and a quick block that appear and disappear
 * together or separately, plus handlers for store, daily bonus, connection error, app update and
 * travel buttons. The first instance registers itself as Toolbox.globalUI, and other code calls
 * ChangeUIStatus and UpdateUI through it; profile data is passed straight on to the
 * ProfileController. The button handlers act only by handing off to Toolbox services (store,
 * network, settings, scene) or opening the store link.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Com.SelteTro.Loaded8s
{
    public class GlobalGuiController : MonoBehaviour, IGlobalUI
    {
        public DisappearingUIElement quickBlock;
        public DisappearingUIElement profileBlock;
        public DisappearingUIElement glowElement;
        public DisappearingUIElement connectionErrorPanel;
        public DisappearingUIElement updateVersionPanel;

        public GameObject shopButton;
        public ProfileController playerProfile;
        public GameObject cityButton;
        public GameObject casinoButton;
        public GameObject dailyBonus;        

        void Awake()
        {
            // Only the first instance registers; a later one stays alive but is never reached
            // through Toolbox.globalUI.
            if (Toolbox.globalUI == null)
                Toolbox.globalUI = this;
            else
                return;
        }

        /// <summary>
        /// Each status sets both blocks: OFF hides both, ON shows both, PROFILE shows only the
        /// profile block and QUICK shows only the quick block.
        /// </summary>
        public void ChangeUIStatus(UIStatus status)
        {
            //change UI elements status
            switch (status)
            {
                case UIStatus.OFF:
                    profileBlock.Disappear();
                    // When the quick block hides, the city and casino buttons are turned off only
                    // once it has finished disappearing, as its completion callback; when it shows
                    // (ON, QUICK) they are turned off at once, before it appears.
                    quickBlock.Disappear(HideButtons);
                    break;

                case UIStatus.ON:
                    Debug.Log("UI was turnned ON");
                    profileBlock.Appear();
                    HideButtons();
                    quickBlock.Appear();
                    break;

                case UIStatus.PROFILE:
                    Debug.Log("UI was turnned PROFILE");
                    profileBlock.Appear();
                    quickBlock.Disappear(HideButtons);
                    break;

                case UIStatus.QUICK:
                    profileBlock.Disappear();
                    HideButtons();
                    quickBlock.Appear();
                    break;
            }
        }

        /// <summary>
        /// Does nothing while no scene controller is registered in Toolbox, so the buttons keep
        /// their current state then.
        /// </summary>
        void HideButtons()
        {
            if (Toolbox.scene == null)
                return;            

            cityButton.SetActive(false);
            casinoButton.SetActive(false);
        }

        public void UpdateUI(string disName, int exp, int maxExp, int lvl, int yon, int jp, Sprite image, bool male = true, Sprite team = null)
        {
            playerProfile.UpdateProfile(disName, exp, maxExp, lvl, yon, jp, image, male, team);
        }

        public void OpenGlobalShop()
        {
            Toolbox.store.OpenGlobal();
        }

        public void OpenSpecificStore(int type)
        {
            Toolbox.store.OpenStore(type);
        }

        public void UpdateVersionClicked()
        {
            Debug.Log("Update version clicked");
            Application.OpenURL(GameController.Instance.appLinkInStore);
        }

        public void StoreButtonGlow(bool state = true)
        {
        }

        public void ShowDailyBonus()
        {
            // The bonus scene is loaded on top of the current one only on ALL_FINE; each listed
            // error is only logged, and any other ErrorType value falls through with no action.
            Toolbox.network.DailyBonus((res) =>
            {
                switch (res.error)
                {
                    case ErrorType.ALL_FINE:
                        SceneManager.LoadSceneAsync("Daily Bonus", LoadSceneMode.Additive);
                        break;

                    case ErrorType.PERLIMINARY://thats impossible..XD Exception tree
                        Debug.Log("No Token, you arent connected to the game .... wtf are you doing here ?!");
                        break;

                    case ErrorType.NETWORK:
                        Debug.Log("Network error occured while retrieving bonus Yonis: " + res.errorMsg);
                        break;

                    case ErrorType.RESULT:
                        Debug.Log("Serverside error occured while retriving bonus Yonis: " + res.errorMsg);
                        break;
                }
            });
        }

        /// <summary>
        /// Blurs everything, shows the error panel, hides the login panel when a LoginController
        /// exists, then hides the DisappearingUIElement on this same GameObject, which must be
        /// attached or the last call throws.
        /// </summary>
        public void OpenConnectionError()
        {
            BlurFader.BlurAll();
            connectionErrorPanel.Appear();
            if (LoginController.instance != null)
                LoginController.instance.mainPanel.Disappear();
            GetComponent<DisappearingUIElement>().Disappear();
        }

        public void TryAgainClicked()
        {
            Debug.Log("Try agian clicked");
            // Recovery is left entirely to the settings service's ResetGame.
            Toolbox.settings.ResetGame();
        }

        public void ReturnToCity()
        {
            Toolbox.scene.GoToLocation(Location.City);
        }

        public void ReturnToCasino()
        {
            Toolbox.scene.GoToLastCasino(null);
        }
    }
}
