using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Store{
	/// <summary>
	/// After the shared fill, replaces the price text with realCost plus the same currency suffix.
	/// </summary>
	public class DetailedYonisView : DetailedItemView {
		public override void Populate (StoreItemData data, Sprite sprite)
        {
			base.Populate (data, sprite);
			if(price!=null)
			{
				price.text = data.realCost.ToString () + " "+currency;
				price.gameObject.SetActive (true);
			}				
		}
	}
}
