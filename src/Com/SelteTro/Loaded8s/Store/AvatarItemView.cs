/*
 * Avatar store tile. After the shared fill, an unbought avatar that costs more juice points than
 * the player has shows the notEnough marker, and the tile of the avatar the player currently uses
 * gets a yellow background.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Store{
	public class AvatarItemView : StoreItemView {
		public override void Populate (StoreItemData data, PlayerData playerData, Sprite sprite)
		{
			base.Populate (data, playerData, sprite);
			if(data.purchased == false)
			{
				if(playerData.juicePoints<data.price)
				{
					notEnough.gameObject.SetActive(true);
				}
				else
				{
					notEnough.gameObject.SetActive(false);
				}
			}

            if(data.id == playerData.avatar)
            {
                yellowBackground.gameObject.SetActive(true);
            }
            else
            {
                yellowBackground.gameObject.SetActive(false);
            }
		}
	}
}
