/*
 * Card store that builds its own tiles. It copies each item into a new StoreItemData and sets
 * purchased from the player's item list, so the shared items list is left unchanged. Then a random
 * tile is preselected. Buying sends a fixed second argument along with the item id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s.Store{
	public class CardsStore : StoreController {

		protected override void DoBuy (Action<BuyItemResponse> callback)
		{
			overlay.Appear ();
			Toolbox.network.BuyCard (currentlySelected.itemData.id, "2H", callback);
		}

		public override void Populate (List<StoreItemData> il, PlayerData pd)
		{
			// Throws InvalidCastException if the template is not a CardItemView.
			CardItemView item = (CardItemView)templateItemView;
			items = il;
			playerData = pd;
			Clear ();

			if (activeViews == null) {
				activeViews = new List<StoreItemView> ();
			}

			foreach(StoreItemData data in items){
				StoreItemData itemData = new StoreItemData (
					data.price,
					data.type,
					data.title,
					data.spriteId,
					data.id,
					data.realCost,
                    data.bestOffer
				);

				// The flag is set only on the copy, so the StoreItemData objects in items keep
				// their original purchased values.
				itemData.purchased = playerData.itemList.Contains (data.id);
				var newItem = UnityEngine.Object.Instantiate (item.gameObject, item.transform.parent, false);
				newItem.SetActive (true);
				CardItemView newItemView = newItem.GetComponent<CardItemView> ();
				newItemView.onItemClicked += OnItemClicked;
				activeViews.Add (newItemView);
				newItemView.Populate (itemData, playerData, GetItemSprite(data));
			}

			// Card stores use the base random pick.
			SelectAnItem ();
		}

		public override void OnItemClicked (StoreItemView item)
		{
			if(currentlySelected!=null)
			{
				currentlySelected.DeSelect ();
			}
			// Unlike the base class, the detail image is taken from the clicked tile's own sprite
			// rather than from GetItemSprite.
			detailedItemView.Populate(item.itemData, item.itemImage.sprite);
			item.Select ();
			currentlySelected = item;
		}
	}
}
