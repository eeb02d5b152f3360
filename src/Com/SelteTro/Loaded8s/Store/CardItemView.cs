/*
 * Card store tile. CardsStore casts its template to this type and looks it up on each copy.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.Store{
	public class CardItemView : StoreItemView {
	}
}
