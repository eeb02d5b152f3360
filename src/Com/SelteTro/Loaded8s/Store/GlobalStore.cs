/*
 * Opens the store screens. On Awake it registers itself in Toolbox.store unless a store is already
 * set. It takes the game's item list once init data has arrived. It opens either the global
 * overview or the StoreController of a given type. Guests get a login prompt instead of any store.
 * Opening a typed store filters the items by type, sorts them and passes them with the player data
 * to that controller, and the controller's Shop button leads back to the global view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Store
{
    public class GlobalStore : MonoBehaviour, IGlobalStore
    {
        private List<StoreItemData> storeItemsData;
        public DisappearingUIElement mainDUIE;
        public GameObject returnButton;
        public StoreController[] storeControllersArray;
        public DisappearingUIElement globalStoreDUIE;

        private void Awake()
        {
            if (Toolbox.store == null)
                Toolbox.store = this;
        }

        // Use this for initialization
        void Start()
        {
            storeItemsData = new List<StoreItemData>();
            // The condition is true while initDataRetreived is false. Until FetchItemData runs the
            // list stays empty, so a store opened earlier lists no items.
            StartCoroutine(VCo.WaitForFlag(() => { return !Toolbox.game.initDataRetreived; }, FetchItemData));
        }

        public void FetchItemData()
        {
            // Holds a reference to the game's list, not a copy, so later changes to that list show
            // up here.
            storeItemsData = Toolbox.game.storeItemsData;
        }

        public void OpenGlobal()
        {
			if(Toolbox.game.persistentData.loginType==PersistentData.LoginType.GUEST){
				// Logout is the positive action and nothing is attached to the negative one. The
				// same prompt guards OpenStore.
				Toolbox.message.PositiveNegative("guest-store", "back-to-login", "stay-as-guest", Toolbox.settings.Logout, null);
				return;
			}

            mainDUIE.Appear();
            globalStoreDUIE.Appear();
            returnButton.SetActive(true);

            Toolbox.globalUI.ChangeUIStatus(UIStatus.OFF);
        }

        void HideGlobal()
        {
            globalStoreDUIE.Disappear();
        }

        public void OpenAsTutorial(Action onPurchased)
        {
            // The tutorial always opens store type 5, and onPurchased runs after its first successful
            // purchase.
            OpenStore(5);
            // A guest gets the store's message instead and the screen stays as it was.
            if (Toolbox.game.persistentData.loginType == PersistentData.LoginType.GUEST)
                return;
            // GetStore can return null, so a controller of type 5 has to exist for the next lines.
            var sc = GetStore(5);
            Toolbox.globalUI.ChangeUIStatus(UIStatus.OFF);
            // Hiding the return button and the shop button keeps the tutorial on this store until
            // the purchase is made.
            returnButton.SetActive(false);
            sc.HideShopButton();
            // StoreController clears onSelectOnce after its first successful purchase, so
            // onPurchased runs once.
            sc.onSelectOnce += onPurchased;
        }

        public void OpenStore(int type)
        {
			if(Toolbox.game.persistentData.loginType==PersistentData.LoginType.GUEST){
				Toolbox.message.PositiveNegative("guest-store", "back-to-login", "stay-as-guest", Toolbox.settings.Logout, null);
				return;
			}
            
			returnButton.SetActive(true);
            mainDUIE.Appear();
            HideGlobal();
            Toolbox.globalUI.ChangeUIStatus(UIStatus.PROFILE);
            // There is no break, so every controller with this type is opened and filled.
            foreach (StoreController sc in storeControllersArray)
            {
                if (sc.type == type)
                {
                    sc.Open();                    
                    MixpanelAnalytics.OpenShop(sc.name);      
                    sc.Clear();
                    List<StoreItemData> items = new List<StoreItemData>();

                    foreach (StoreItemData data in storeItemsData)
                    {
                        if(data.type == sc.type){
                            items.Add(data);
                        }
                    }
                    // Sort uses StoreItemData's default comparison; if the type has none and there
                    // are two or more items, List.Sort throws InvalidOperationException.
                    items.Sort();

                    sc.ShowShopButton();
                    sc.Populate(items, Toolbox.game.playerData);
                    // Removed first, so reopening without clicking Shop keeps one handler.
                    sc.onShopClicked -= OnShopClicked;
                    sc.onShopClicked += OnShopClicked;
                }
            }
        }

        private void OnShopClicked(StoreController store)
        {
            // The handler removes itself before the store closes, so each opening leads back to
            // the global view at most once.
            store.onShopClicked -= OnShopClicked;
            store.Close();
            OpenGlobal();
        }

        /// <summary>
        /// Closes every controller, not only the open one, then both panels, and sets the global UI
        /// status back to ON.
        /// </summary>
        public void CloseStore()
        {
            for (int i = 0; i < storeControllersArray.Length; i++)
            {
                storeControllersArray[i].Close();
            }
            globalStoreDUIE.Disappear();
            mainDUIE.Disappear();
            Toolbox.globalUI.ChangeUIStatus(UIStatus.ON);
        }

        /// <summary>
        /// Linear search that returns the first controller with a matching type, or null if none
        /// matches.
        /// </summary>
        public StoreController GetStore(int type)
        {
            for (int i = 0; i < storeControllersArray.Length; i++)
            {
                if (storeControllersArray[i].type == type)
                {
                    return storeControllersArray[i];
                }
            }
            return null;
        }
    }
}
