/*
 * Avatar store built on the shared StoreController. Populate sorts the tiles into male and female
 * lists by each avatar's flag and shows only the chosen gender. Clicking a tile shows that
 * avatar's Character model in the detail view, and the tile of the player's current avatar is
 * preselected. Buy and Select both go through DoBuy and BuyAvatar, so choosing an owned avatar
 * also sends a request, and its BuyConfirmed reply rebuilds the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s.Store{
	public class AvatarStore : StoreController {
		public Button maleBtn;
		public Button femaleBtn;
		protected List<StoreItemView> activeViewsFemale;
		protected List<StoreItemView> activeViewsMale;
		/// <summary>
		/// Kept across Populate calls, so a rebuild after a purchase stays on the gender tab the
		/// player last chose.
		/// </summary>
		private bool showMale = true;

		public override Sprite GetItemSprite(StoreItemData data)
		{			
			return AvatarController.Instance.GetAvatar (data.id).sprite;
		}

		protected override void DoBuy(Action<BuyItemResponse> callback){
			overlay.Appear ();

			Toolbox.network.BuyAvatar (currentlySelected.itemData.id, callback);
		}

		/// <summary>
		/// Unlike the random pick in the base class, this clicks every tile whose id equals the
		/// player's avatar. If no tile matches, nothing is selected.
		/// </summary>
		public override void SelectAnItem ()
		{
			foreach(StoreItemView siv in activeViews)
			{
				if(siv.itemData.id == playerData.avatar)
				{
					siv.ItemClicked ();
				}
			}
		}

		public override void Populate (List<StoreItemData> il, PlayerData pd)
		{
			base.Populate (il, pd);
			activeViewsMale = new List<StoreItemView> ();
			activeViewsFemale = new List<StoreItemView> ();
			// Every tile goes into exactly one list. Any avatar that is not flagged male goes into
			// the female list.
			foreach(StoreItemView siv in activeViews){
				if(AvatarController.Instance.GetAvatar(siv.itemData.id).male)
				{
					activeViewsMale.Add (siv);
				}
				else
				{
					activeViewsFemale.Add (siv);
				}
			}
			foreach(StoreItemView siv in activeViewsFemale){
				siv.gameObject.SetActive (!showMale);
			}
			foreach(StoreItemView siv in activeViewsMale){
				siv.gameObject.SetActive (showMale);
			}
		}

		public override void OnItemClicked (StoreItemView item)
		{
			base.OnItemClicked (item);
			var model = AvatarController.Instance.GetPrefab(item.itemData.id);
			// The cast requires the detail view to be a DetailedAvatarView; any other type throws
			// InvalidCastException here, in Open and in Close.
			var dav = (DetailedAvatarView)detailedItemView;		
			dav.UpdateModel(model.GetComponent<Characters.Character>());

            // player already uses this character:
            if (item.itemData.id == playerData.avatar)
            {
                dav.selectBtn.interactable = false;
                dav.selectBtn.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("selected");
            }
            else
            {
                dav.selectBtn.interactable = true;
                dav.selectBtn.GetComponentInChildren<Text> (true).text = LanguageManager.Instance.GetTextValue ("select");
            }
		}

		public void GenderButtonClicked(bool male)
		{
			showMale = male;
			foreach(StoreItemView siv in activeViewsMale){
				siv.gameObject.SetActive (male);
			}
			foreach(StoreItemView siv in activeViewsFemale){
				siv.gameObject.SetActive (!male);
			}
			// The button for the gender on show is disabled, and the other one stays clickable.
			if(male)
			{
				maleBtn.interactable = false;
				femaleBtn.interactable = true;
			}
			else
			{
				maleBtn.interactable = true;
				femaleBtn.interactable = false;
			}
		}

		public void SelectButtonClicked()
		{
			DoBuy (BuyConfirmed);
		}

		public override void Open ()
		{
			// ShowAvatar is passed to Appear as its callback rather than called directly. Close
			// does the opposite, hiding the model before the panel disappears.
			mainPanel.Appear (()=>{
				var dav = (DetailedAvatarView)detailedItemView;
				dav.ShowAvatar();
			});
		}

		public override void Close ()
		{
			var dav = (DetailedAvatarView)detailedItemView;
			dav.HideAvater ();
			mainPanel.Disappear ();
		}
	}
}
