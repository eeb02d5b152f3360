/*
 * Store that matches item sprites by the sprite asset's name against the item's spriteId instead
 * of by id. The first match wins, and null means none matched.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s.Store{
	public class GeneralStore : StoreController {
		public override Sprite GetItemSprite (StoreItemData data)
		{
            for (int i = 0; i < idToSprite.Length; i++)
            {
                if(idToSprite[i].sprite.name==data.spriteId)
                {
                    return idToSprite[i].sprite;
                }
            }
            return null;
		}
	}
}
