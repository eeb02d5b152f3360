using UnityEngine; 

namespace Com.SelteTro.Loaded8s
{
	/// <summary>
	///  Fliping what you see for your cards in hand.
	/// </summary>
	public class FlipCardInHandButton : MonoBehaviour
	{
		void OnMouseDown ()
		{
			HandPile handPile = CardGameController.Instance.GuiController.table.playerHandPile;
			// Only the top card of the hand is flipped; the table itself must be present or this
			// throws.
			if (handPile != null && handPile.GetTopCard() != null)
			{
				handPile.GetTopCard().FlipCard();
			}
		}
	}
}
