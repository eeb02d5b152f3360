/*
 * Base class for one store page. Populate clones the template tile for each item, marks which
 * items the player owns, connects each tile's click to OnItemClicked and preselects a tile, and
 * the selected tile fills the detail view. BuyButtonClicked checks ownership, funds and level by
 * currency before DoBuy sends the request. On success BuyConfirmed rebuilds the page and fires the
 * one-shot onSelectOnce. Subclasses change how sprites are found, which tile is preselected and
 * which request buys an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s.Store{
	public class StoreController : MonoBehaviour {
		[System.Serializable]
		public class IdToSprite{
			public string id;
			public Sprite sprite;
		}

		/// <summary>
		/// GetItemSprite here matches entries by id, while GeneralStore matches them by sprite
		/// name.
		/// </summary>
		public IdToSprite[] idToSprite;
		public DisappearingUIElement mainPanel;
		public DisappearingUIElement overlay;
		/// <summary>
		/// GlobalStore compares this with each StoreItemData.type to pick the controller and its
		/// items.
		/// </summary>
		public int type;

		public StoreItemView templateItemView;
		public DetailedItemView detailedItemView;
		public ShopClickedEvent onShopClicked;
		public Currency currency;
		public GameObject shopButton;
		/// <summary>
		/// Invoked after the next successful purchase and then set to null, so every handler added
		/// with += runs once.
		/// </summary>
		public Action onSelectOnce;
        public string buyMessageKey = "buy-item";
		/// <summary>
		/// BuyButtonClicked and DoBuy read this without a null check. Populate sets it through
		/// SelectAnItem whenever there is at least one item.
		/// </summary>
		protected StoreItemView currentlySelected;
		protected List<StoreItemView> activeViews;
		protected List<StoreItemData> items;
		protected PlayerData playerData;

		public virtual void Open()
		{
			mainPanel.Appear ();
		}

		public virtual void Close()
		{
			mainPanel.Disappear ();
		}

		public void Clear()
		{
			if(activeViews != null){
				// Removes from the end so that indexes stay valid. Unity defers Destroy until the
				// end of the frame, but the views leave the list at once.
				while(activeViews.Count>0){
					var item = activeViews [activeViews.Count - 1];
					activeViews.RemoveAt (activeViews.Count - 1);
					Destroy (item.gameObject);
				}
			}
		}

		public virtual void Populate(List<StoreItemData> il, PlayerData pd)
		{
			items = il;
			playerData = pd;
			Clear ();
			if (activeViews == null) {
				activeViews = new List<StoreItemView> ();
			}
			foreach(StoreItemData data in items){
				// Items of type 6 keep the purchased flag they arrived with, instead of having it
				// read from the player's item list.
				if(type != 6){
					// Writes to the shared StoreItemData objects, so every holder of the list sees
					// the new flag.
					data.purchased = playerData.itemList.Contains (data.id);
				}				
				var newItem = Instantiate (templateItemView.gameObject, templateItemView.transform.parent, false);
				newItem.SetActive (true);
				StoreItemView siv = newItem.GetComponent<StoreItemView> ();
				siv.Populate (data, playerData, GetItemSprite(data));
				siv.onItemClicked += OnItemClicked;
				activeViews.Add (siv);
			}
			// Runs after all tiles exist, because selecting an item means clicking an entry of
			// activeViews.
			SelectAnItem ();
		}

		public virtual void SelectAnItem()
		{
			// Random.Range with ints excludes the upper bound, so any view can be picked.
			if(activeViews.Count > 0){
				activeViews[UnityEngine.Random.Range(0, activeViews.Count)].ItemClicked ();
			}
		}

		public void ShopButtonClicked()
		{
			if (onShopClicked != null)
			{
				onShopClicked.Invoke (this);
			}
		}

		/// <summary>
		/// Linear search. It returns null when no entry's id matches, and the detail image is then
		/// set to no sprite.
		/// </summary>
		public virtual Sprite GetItemSprite(StoreItemData data)
		{
            for (int i = 0; i < idToSprite.Length; i++)
            {
                if(idToSprite[i].id==data.id)
                {
                    return idToSprite[i].sprite;
                }
            }
            return null;
		}

		public virtual void OnItemClicked(StoreItemView item)
		{
			if(currentlySelected!=null)
			{
				currentlySelected.DeSelect ();
			}
			detailedItemView.Populate(item.itemData, GetItemSprite(item.itemData));
			item.Select ();
			currentlySelected = item;
		}

		public void BuyButtonClicked()
		{
			// Checks run in order: ownership first, then the currency. With Yonies, price 300 and
			// 250 yonies show out-of-yonis, while 300 or more leads to a yes/no prompt. JP needs
			// level 15 or above, because the test is level > 14. Any other currency buys at once
			// with no prompt.
			if (currentlySelected.itemData.purchased) {
				Toolbox.message.OK ("cant-buy");
				return;
			}
			if (currency == Currency.Yonies) {
				if (currentlySelected.itemData.price > playerData.myYonies) {
					Toolbox.message.OK ("out-of-yonis");
					return;
				}
				Toolbox.message.YesNo (buyMessageKey, () => {
					DoBuy (BuyConfirmed);
				}, null);
			} else if(currency == Currency.JP){
                if (Toolbox.game.playerData.level > 14)
                {
                    if (currentlySelected.itemData.price > playerData.juicePoints)
                    {
                        Toolbox.message.OK("out-of-jp");
                        return;
                    }
                    Toolbox.message.YesNo(buyMessageKey, () =>
                    {
                        DoBuy(BuyConfirmed);
                    }, null);
                }
                else {
                    Toolbox.message.OK("buy-with-jp");
                }
            } else {
				DoBuy (BuyConfirmed);
			}
		}

		protected virtual void DoBuy(Action<BuyItemResponse> callback){
			overlay.Appear ();
			Toolbox.network.BuyItem (currentlySelected.itemData.id, callback);
		}

		/// <summary>
		/// Only ALL_FINE changes state, and the overlay DoBuy showed is hidden from the success
		/// message's callback. The other cases only write to the Unity log.
		/// </summary>
		protected void BuyConfirmed(BuyItemResponse res){
			switch (res.error) {
			case ErrorType.ALL_FINE:
				Toolbox.message.OK ("purchase-completed",()=>{
					overlay.Disappear();
				});
				MixpanelAnalytics.Purchasing(currentlySelected.itemData.id.ToString());
				// Rebuilding reads the purchased flags again from playerData.itemList and selects
				// a tile again before onSelectOnce runs.
				Populate (items, playerData);
				if (onSelectOnce != null) {
					onSelectOnce ();
					onSelectOnce = null;
				}
				break;
			case ErrorType.PERLIMINARY:
				Debug.Log ("No Token, you arent connected to the game .... wtf are you doing here ?!");
				break;
			case ErrorType.NETWORK:
				Debug.Log ("Network error occured while retrieving store items: " + res.errorMsg);
				break;
			case ErrorType.RESULT:
				Debug.Log ("Serverside error occured while retriving store items: " + res.errorMsg);
				break;
			default:
				break;
			}
		}

		public void HideShopButton(){
			shopButton.SetActive (false);
		}

		public void ShowShopButton(){
			shopButton.SetActive (true);
		}

	}
}
