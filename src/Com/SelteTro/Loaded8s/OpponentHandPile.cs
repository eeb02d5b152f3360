/*
 * A Pile that marks itself as the opponent's hand pile when Unity calls Start.
 */
namespace Com.SelteTro.Loaded8s
{
    using UnityEngine;

    public class OpponentHandPile : Pile
    {
        #region Instance Methods

        private void Start()
        {
            this.pileType = PileType.OpponentHandPile;
        }

        #endregion Instance Methods
    }
}
