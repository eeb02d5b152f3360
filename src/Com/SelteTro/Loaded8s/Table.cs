/*
 * Holds inspector-set references to the draw pile, both hand piles and each side's player piles,
 * with no logic of its own.
 */
namespace Com.SelteTro.Loaded8s
{
    using UnityEngine;

    public class Table : MonoBehaviour
    {
        #region Instance Variables

        public DrawPile drawPile;

        public HandPile playerHandPile;

        public HandPile opponentHandPile;

        public PlayerPile[] playerPiles;

        public PlayerPile[] opponentPiles;

        #endregion Instance Variables
    }
}
