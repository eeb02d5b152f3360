namespace Com.SelteTro.Loaded8s
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Ordered card stack whose last element is the top. An attached BoxCollider2D grows and
    /// shrinks by one cardPosOffset per card beyond the first.
    /// </summary>
    public abstract class Pile : MonoBehaviour
    {
        #region Instance Variables

        [SerializeField]
        protected List<Card> cards;

        [SerializeField]
        protected PileType pileType;

        /// <summary>
        /// Per-card step used to resize the collider. Negative components are used as absolute
        /// values for size, but keep their sign for the offset.
        /// </summary>
        public Vector3 cardPosOffset = new Vector3(0, 0, 0.1f);

        #endregion Instance Variables

        #region Properties

        /// <summary>
        /// Stores the number of cards that this pile contains.
        /// </summary>
        public int Count
        {
            get { return this.cards.Count; }
        }

        public PileType PileType
        {
            get { return this.pileType; }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Returns -1 when the card is not in this pile.
        /// </summary>
        public int GetIndex(Card card)
        {
            return this.cards.IndexOf(card);
        }

        /// <summary>
        /// Retrieve the card at top of the pile.
        /// </summary>
        /// <returns> The Card instance of the card at the top of this pile</returns>
        public Card GetTopCard()
        {
            if (this.cards == null)
            {
                Debug.LogError("Pile.GetTopCard: cards data member is null.");
                return null;
            }

            if (this.cards.Count > 0)
            {
                return this.cards[this.cards.Count - 1];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the card named <paramref name="cardName"/> from the cards in this <see cref="Pile"/>.
        /// </summary>
        /// <param name="cardName">The name of the <see cref="Card"/> to retrieve.</param>
        /// <returns>The <see cref="Card"/> whose name is <paramref name="cardName"/>, otherwise null.</returns>
        public Card GetCard(string cardName)
        {
            foreach (Card pileCard in this.cards)
            {
                if (pileCard.name == cardName)
                {
                    return pileCard;
                }
            }
            return null;
        }

        public virtual bool RemoveCard(Card card)
        {
            if (this.cards == null)
            {
                Debug.LogError("Pile.GetTopCard: cards data member is null.");
                return false;
            }

            if (card == null)
            {
                Debug.LogError("Pile.RemoveCard: card parameter is null.");
                return false;
            }

            if (this.cards.Contains(card))
            {
                if (this.cards.Remove(card))
                {
                    // Detaches the card from both the pile and the transform hierarchy, but does
                    // not destroy it.
                    card.pile = null;
                    card.transform.parent = null;
                    //Make collider smaller
                    if (this.GetComponent<BoxCollider2D>() && this.cards.Count > 0) {
                        this.GetComponent<BoxCollider2D>().size -= this.AbsVector((Vector2)this.cardPosOffset);
                        this.GetComponent<BoxCollider2D>().offset -= (Vector2)this.cardPosOffset/2;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public virtual bool AddCard(Card card)
        {
            if (card == null)
            {
                Debug.LogError("Pile.AddCard: card is null");
                return false;
            }

            this.cards.Add(card);
            card.pile = this;
            
            //adjust boxcollider to add 1 more card
            if (this.GetComponent<BoxCollider2D>() && this.cards.Count > 1)
            {
                this.GetComponent<BoxCollider2D>().size += this.AbsVector((Vector2)this.cardPosOffset);
                this.GetComponent<BoxCollider2D>().offset += (Vector2)this.cardPosOffset/2;
            }
            return true;
        }

        /// <summary>
        /// Only negative indexes are checked; an index of Count or more throws.
        /// </summary>
        public Card GetCardAt(int placeInPile)
        {
            if (placeInPile < 0)
            {
                Debug.LogError("Pile.GetCardAt(): placeInPile can't be negative.", gameObject);
                return null;
            }
            else
            {
                return this.cards[placeInPile];
            }
        }

        public void RemoveAllCards()
        {
            if (this.cards == null)
            {
                Debug.LogError("Pile.RemoveAllCards(): Attribute Pile is null.");
            }
            // Loops on Count, so a null list still throws here after the log.
            while (this.Count > 0)
            {
                Card card = this.GetTopCard();
                this.RemoveCard(card);
                GameObject.Destroy(card.gameObject);
            }
        }

        /// <summary>
        /// Takes the cards out, keeping their game objects, and puts them back in random order.
        /// </summary>
        public void Shuffle()
        {
            List<Card> shuffled = new List<Card>(this.cards);

            // This removes the cards from this pile without destroying their game objects
            while (this.Count > 0)
                this.RemoveCard(this.GetTopCard());

            // This adds the cards back to this pile in random order
            while (shuffled.Count > 0)
            {
                // The int overload of Range excludes the max, which gives an index from 0 to
                // Count-1.
                int pickFromCards = UnityEngine.Random.Range(0, shuffled.Count);
                shuffled[pickFromCards].AddToPile(this);
                shuffled.RemoveAt(pickFromCards);
            }
        }

        #endregion Public methods

        #region Private methods

        private Vector3 AbsVector(Vector3 vector){
            return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
        }

        private Vector2 AbsVector(Vector2 vector){
            return new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
        }

        #endregion Private methods
    }
}
