/*
 * Shows a hand of cards: for each card name given, it copies the sprite of the matching card in
 * cardsPool into the Image at the same position in cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class BestHandUi : MonoBehaviour
    {
        #region Public Fields

        [Tooltip("The best hand cards")]
        public List<Image> cards;
        public CardsController cardsPool;

        #endregion Public Fields

        #region Methodes
        public void SetBestHand(string[] cardsArr)
        {
            // cards must hold at least as many Images as cardsArr has names, and any extra Images
            // keep their old sprites.
            for (int i = 0; i < cardsArr.Length; i++)
            {
                cards[i].sprite = cardsPool.GetCard(cardsArr[i]).me.sprite;
            }
        }
        #endregion Methodes
    }
}
