/*
 * One of the numbered card piles on the table. To the base Pile it adds the pile number, the
 * evaluated hand and its poker hand type, and two glow objects. Opponent piles drop their
 * BoxCollider2D in Awake, so Pile's add and remove code, which only resizes when a collider
 * exists, leaves them alone.
 */
namespace Com.SelteTro.Loaded8s
{
    using Com.SelteTro.Loaded8s.GameTable;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayerPile : Pile
    {
        #region Instance Variables

        [SerializeField]
        private int pileNumber;

        [SerializeField]
        private List<Card> evaluatedHand;

        public PokerHandType pokerHandType;

        public GameObject glowy;
        public GameObject winGlowy;

        #endregion Instance Variables

        #region Properties

        public int PileNumber
        {
            get { return this.pileNumber; }
        }

        public List<Card> EvaluatedHand
        {
            get
            {
                return this.evaluatedHand;
            }
            set
            {
                this.evaluatedHand = value;
            }
        }

        #endregion Properties

        #region Instance Methods

        private void Awake()
        {
            if (this.pileType == PileType.OpponentPile)
            {
                Destroy(this.GetComponent<BoxCollider2D>());
            }
        }

        /// <summary>
        /// Counts cards not yet revealed; an empty pile gives 0.
        /// </summary>
        public int CountConcealed()
        {
            int concealed = 0;
            foreach (Card card in this.cards)
            {
                if (!card.Revealed)
                {
                    concealed++;
                }
            }
            return concealed;
        }

        /// <summary>
        /// Returns null only for a null slot. The index must lie within 0 to Count - 1, since the
        /// list indexer throws otherwise.
        /// </summary>
        public Card GetCard(int index)
        {
            if (this.cards[index] != null)
            {
                return this.cards[index];
            }
            else
            {
                return null;
            }
        }

        #endregion Instance Methods
    }
}
