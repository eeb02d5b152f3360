/*
 * Pile subtype that tags itself as the player's hand pile on Awake.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
	public class HandPile : Pile
    {
		public BoxCollider2D flipCardStartCollider;
		public GameObject grayCover;

        private void Awake()
        {
            this.pileType = PileType.PlayerHandPile;
        }
    }
}
