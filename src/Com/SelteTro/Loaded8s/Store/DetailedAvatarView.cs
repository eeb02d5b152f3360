/*
 * Detail panel for avatars. An owned avatar shows a select button in place of the buy button. A
 * single Character model is reskinned to match the clicked avatar, and it and all its children are
 * moved to layer 5. The model is shown and hidden as the store opens and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Com.SelteTro.Loaded8s.Characters;

namespace Com.SelteTro.Loaded8s.Store{
	public class DetailedAvatarView : DetailedItemView {
		public Button selectBtn;
		public Character model;

		public override void Populate (StoreItemData data, Sprite sprite)
		{
			base.Populate (data, sprite);
			if(data.purchased==true)
			{
				buyBtn.gameObject.SetActive (false);
				selectBtn.gameObject.SetActive (true);
			}
			else
			{
				buyBtn.gameObject.SetActive (true);
				selectBtn.gameObject.SetActive (false);
			}
		}

		public void UpdateModel(Character character)
		{
			model.SwapGraphic (character);
			SetLayerRecursively (model.gameObject, 5);
		}

		public void ShowAvatar()
		{
			model.gameObject.SetActive(true);
		}

		public void HideAvater()
		{
			model.gameObject.SetActive (false);
		}

		/// <summary>
		/// Walks depth-first through every descendant. A null object or child is skipped.
		/// </summary>
		private void SetLayerRecursively(GameObject obj, int newLayer)
		{
			if(obj == null)
			{
				return;
			}
			obj.layer = newLayer;

			foreach(Transform child in obj.transform){
				if(child == null)
					continue;
				SetLayerRecursively (child.gameObject, newLayer);
			}
		}
	}
}
