/*
 * Shared detail panel. It fills whichever of image, title and price are assigned; for example,
 * price 250 with currency "Y" reads "250 Y". It disables buying for purchased items. buyBtn must
 * always be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Store{
	public class DetailedItemView : MonoBehaviour {
		public Button buyBtn;
		public Image itemImage;
		public Text title;
		public Text price;
		public string currency = "Y";

		public virtual void Populate(StoreItemData data, Sprite sprite)
		{			
			if(itemImage!=null)
			{
				itemImage.sprite = sprite;
			}
			if(title!=null)
			{
				title.text = data.title;
				title.gameObject.SetActive (true);
			}
			if(price!=null)
			{
				price.text = data.price.ToString () + " "+currency;
				price.gameObject.SetActive (true);
			}

			buyBtn.interactable = !data.purchased;
		}
	}
}
