using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class Card : MonoBehaviour
    {
        /// <summary>
        /// Rank char then suit char; "00" is the face-down placeholder and L marks the special
        /// joker suit.
        /// </summary>
        public const string CARD_NAME_REGEX = @"^[2-90JQKA][0HDCSL]$";
        /// <summary>
        /// Index equals rank number: 1 is Ace, 2-9 the digits, 10 is '0', 11-13 J, Q, K; index 0
        /// also holds '0' as the blank.
        /// </summary>
        public static readonly char[] cardNumberChars = new[] { '0', 'A', '2', '3', '4', '5', '6', '7', '8', '9', '0', 'J', 'Q', 'K' };

        [Tooltip("The pile the card is at")]
        public Pile pile = null;

        [Tooltip("The set of the card, H = heart, C = club, D = diamond, S = spades, L = Loaded8 Joker")]
        [SerializeField] CardSuit suit = CardSuit.Blank;

        public CardSuit Suit
        {
            get { return this.suit; }
            set { this.suit = value; }
        }

        [Tooltip("The number of the card. A = As, J = Prince, Q = queen, K = king")]
        [SerializeField] CardRank rank = CardRank.Ten;

        public CardRank Rank
        {
            get { return this.rank; }
            set { this.rank = value; }
        }

        [Tooltip("Is the card dragging right now (instead of dropped at some pile)")]
        public bool isDragging = false;

        [SerializeField] private bool revealed = false;

        public bool Revealed
        {
            get { return this.revealed; }
            set { this.revealed = value; }
        }

        [SerializeField] int rankValue;

        public int RankValue
        {
            get { return rankValue; }
        }

        [SerializeField] Animator lightningAnimator;
        [SerializeField] Animator fireAnimator;
        [SerializeField] Animator xylophoneAnimator;

        public Animator LightningAnimator
        {
            get { return this.lightningAnimator; }
        }
        public Animator FireAnimator
        {
            get { return this.fireAnimator; }
        }
        public Animator XylophoneAnimator
        {
            get { return this.xylophoneAnimator; }
        }

        [SerializeField] GameObjectShake shaker;
        public GameObjectShake Shaker { get { return shaker; } }

        public GameObject cardFront;
        public GameObject cardBack;

        /// <summary>
        /// Tries to move the card to the given targetPile.
        /// On backup, Card is moved to added to the original Pile (or stays in it)
        /// </summary>
        /// <param name="targetPile"></param>
        /// <returns>True is successfuly moves, False if it stays in it's original pile.</returns>
        public bool MoveToPileOnBackup(Pile targetPile)
        {
            // Try to remove yourself from your Pile.
            if (pile != null)
            { // If there's a pile to remove from...
                // A card whose pile does not contain it is treated as already moved and left
                // untouched.
                if (!pile.RemoveCard(this))
                {
                    // ...but it's not in it's Pile...
                    Debug.Log("Card.MoveToPileOnBackup: Card " + ToString() + " does not exist in it's linked pile " + pile.ToString());
                    return false; // ...then it's already moved.
                }
            }

            // Try to add yourself to the target pile...
            if (!targetPile.AddCard(this))
            {
                // ...try to fall back if you are not.
                if (pile == null || !pile.AddCard(this))
                {
                    // ...and if you can't fall back yourself...
                    Debug.LogError("Card.MoveToPileOnBackup: Card " + ToString() + " wasn't able to return to " + pile + "after failing to add to " + targetPile.ToString());
                    return false;    // ...you are in an ilegal state
                }
                return false;       // ...you stay in your original Pile.
            }
            // pile is only reassigned after the target accepted the card, so failures leave it
            // pointing at the old pile.
            pile = targetPile;      // ...assign the new target pile
            transform.parent = pile.transform;  // ...set the child template correctly.

            // Position is index times the pile's offset, e.g. index 3 with offset (0,0.1,0) places
            // the card 0.3 above the pile origin.
            Vector3 offset = pile.cardPosOffset * pile.GetIndex(this);
            Debug.Log("Card:" + this.name + ", " + offset + ". Position: " + pile.GetIndex(this));
            transform.position = targetPile.transform.position + offset; 		// ...update card's visuals.

            return true;       // ...Successfuly moved.
        }


        /// <summary>
        /// Tries to move the card to the given targetPile.
        /// On fail, returns to the original Pile (or stays in it)
        /// </summary>
        /// <param name="targetPile"></param>
        /// <returns>True is successfuly moves, False if it stays in it's original pile.</returns>
        public bool AddToPile(Pile targetPile)
        {
            if (targetPile == null)
            {
                Debug.LogError("Card.MoveToPile: target pile is null", targetPile);
                return false;
            }
            
            // Try to remove yourself from your Pile.
            if (pile != null)
            { // If there's a pile to remove from...
                // Same already-moved rule as MoveToPileOnBackup.
                if (!pile.RemoveCard(this))
                {
                    // ...but it's not in it's Pile...
                    Debug.Log("Card.MoveToPile: Card " + ToString() + " does not exist in it's linked pile " + pile.ToString());
                    return false; // ...then it's already moved.
                }
            }

            // Try to add yourself to the target pile...
            if (!targetPile.AddCard(this))
            {
                // ...try to fall back if you are not.
                if (pile != null && pile.AddCard(this))
                {
                    // ...you stay in your original Pile.
                    Debug.Log("Card.MoveToPile: Card " + ToString() + " wasn't able to move to " + targetPile.ToString() + " but was able to return to " + pile.ToString());
                    return false;
                }

                // ...and if you can't fall back yourself...
                Debug.LogError("Card.MoveToPile: Card " + ToString() + " wasn't able to return to " + pile + "after failing to add to " + targetPile.ToString());
                return false;    // ...you are in an ilegal state
            }

            transform.parent = targetPile.transform;  // ...set the child template correctly.
            // targetPile.AddCard has already set pile to targetPile, so MoveToPile places the
            // card at its index in the pile.
            MoveToPile(targetPile, false);      // ...update card's visuals.
            pile = targetPile;      // ...assign the new target pile

            return true;       // ...Successfuly moved.
        }

        /// <summary>
        /// Only moves the card. Doesn't add/remove it from/to the Pile
        /// </summary>
        /// <param name="targetPile"></param>
        /// <param name="animateMove"></param>
        /// <returns></returns>
        public bool MoveToPile(Pile targetPile, bool animateMove)
        {
            if (targetPile == null)
            {
                Debug.LogError("Card.MoveToPile: target pile is null");
                return false;
            }

            Vector3 offset;

            // A card already in the target keeps its index slot; otherwise it goes to the next
            // free slot at the end.
            if (this.pile == targetPile)
            {
                offset = targetPile.cardPosOffset * targetPile.GetIndex(this);
            }
            else
            {
                offset = targetPile.cardPosOffset * targetPile.Count;
            }

            transform.position = targetPile.transform.position + offset; // ...update card's visuals.


            // Draw and hand piles are silent; every other pile plays the landing sound.
            if (!((targetPile is DrawPile) || (targetPile is HandPile)))
            {
                CardGameController.Instance.PlaySound(CardGameController.Sound.CardLand);
            }

            return true;       // ...Successfuly moved.
        }

        /// <summary>
        /// Reveals the card (flips the card to it's top side)	
        /// </summary>
        /// <param name="animateMove">Does the action character animate the action</param>
        public void RevealCard(bool animateMove = false)
        {
            // Face up is rotation 0 around Y; ConcealCard uses 180.
            transform.rotation = Quaternion.AngleAxis(0, Vector3.up);
            // Keeps the effect object on the negative local Z side so effects render in front of
            // the face.
            CardEffectAnimations.transform.localPosition = new Vector3(CardEffectAnimations.transform.localPosition.x, CardEffectAnimations.transform.localPosition.y, Math.Abs(CardEffectAnimations.transform.localPosition.z)*-1);
            cardFront.GetComponent<SpriteRenderer>().flipX = false;

            this.Revealed = true;
        }

        [SerializeField] GameObject CardEffectAnimations;
        /// <summary>
        /// Conceal the card (flips the card to it's bottom side)	
        /// </summary>
        /// <param name="animateMove">Does the action character animate the action</param>
        public void ConcealCard(bool animateMove = false)
        {
            // World Z of the effects is captured before rotating and restored after, so the 180
            // degree turn does not move them behind the card.
            float cachedZLocation = CardEffectAnimations.transform.position.z;
            transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
            CardEffectAnimations.transform.position = new Vector3(CardEffectAnimations.transform.position.x, CardEffectAnimations.transform.position.y, cachedZLocation);
            // flipX undoes the mirror caused by the Y rotation so the front sprite reads
            // correctly.
            cardFront.GetComponent<SpriteRenderer>().flipX = true;

            this.Revealed = false;
        }

        /// <summary>
        /// Also swaps the GUI flip button to show the action now available.
        /// </summary>
        public void FlipCard(bool animateMove = false)
        {
            if (Revealed)
            {
                this.ConcealCard(animateMove);
                CardGameController.Instance.GuiController.flipButton.sprite = CardGameController.Instance.GuiController.flipToFaceSprite;
            }
            else
            {
                this.RevealCard(animateMove);
                CardGameController.Instance.GuiController.flipButton.sprite = CardGameController.Instance.GuiController.flipToBackSprite;
            }
        }

        /// <summary>
        /// Returns a string consists of the card's value char and set char
        /// </summary>
        /// <returns></returns>
        public string GetCardName()
        {
            // Enum values are the character codes themselves, so casting gives the name
            // characters.
            return string.Empty + (char)this.Rank + (char)this.Suit;
        }

        /// <summary>
        /// Sets the card's value and set from a string consists of the card's value char and set char
        /// </summary>
        /// <param name="cardName">A string consists of the card's value char and set char</param>
        /// <returns>True is the operation succeeds</returns>
        public bool SetIdentity(string cardName, bool transparentBackSide = false)
        {
            // Invalid names change nothing and return false.
            if (Regex.Match(cardName, CARD_NAME_REGEX).Success)
            {
                name = cardName;

                // Rank and Suit are cast straight from the characters, matching the char-valued
                // enums.
                Rank = (CardRank)cardName[0];
                // rankValue is the game strength, e.g. '8' gives 15 and 'A' gives 14.
                rankValue = ValueOfRank(RankCharToNumber(cardName[0]));
                Suit = (CardSuit)cardName[1];
                
                // Deck colour appears as two upper-case hex digits, e.g. colour 10 gives "L0Ax".
                var backsideSuffix = "L" + CardGameController.Instance.GuiController.DeckColor.ToString("X2") + "x";
                
                // Set new sprites for front and back
                cardFront.GetComponent<SpriteRenderer>().sprite = CardGameController.Instance.GuiController.GetCardSprite(cardName + (cardName == "00" || cardName == "8L" ? backsideSuffix : string.Empty));
                cardBack.GetComponent<SpriteRenderer>().sprite = CardGameController.Instance.GuiController.GetCardSprite("00" + backsideSuffix + (transparentBackSide ? "T" : String.Empty));

                // Set rotation to display the card's visible sprite.
                if (cardName == "00") ConcealCard();
                else RevealCard();

                return true;
            }
            else
            {
                Debug.LogError("Card.SetIdentity(): Given string \"" + cardName + "\" is not a valid card name.");
                return false;
            }

        }

        public void ResetRotation()
        {
            // The card keeps its x and z angles; only the y angle is set.
            var tempAngle = transform.rotation;

            float y;
            if (Revealed)
            {
                y = 0;
                cardFront.GetComponent<SpriteRenderer>().flipX = false;
            }
            else
            {
                y = 180;
                cardFront.GetComponent<SpriteRenderer>().flipX = true;
            }


            transform.eulerAngles = new Vector3(tempAngle.eulerAngles.x, y, tempAngle.eulerAngles.z);
        }

        public override string ToString()
        {
            return this.GetCardName();
        }

        /// <summary>
        /// Returns the name of the card in the appropriate format
        /// </summary>
        /// <param name="cardNumber"> int number represents value of card</param>
        /// <param name="cardSuit">int number reprsents suit of card</param>
        /// <returns>A string containing the name of the card</returns>
        public static string NumbersToCardName(int cardNumber, int cardSuit)
        {
            // Suit 0 is only valid with number 0 (the blank) and suit 5 only with 8 (the joker);
            // anything else yields "00".
            if ((cardNumber < 0) || (cardNumber > 13) || (cardSuit < 0) || (cardSuit > 5) || ((cardSuit == 0) && (cardNumber != 0)) || ((cardSuit == 5) && (cardNumber != 8)))
            {
                Debug.LogError("DrawPile.NumersToCardName: Inviald card number or suit: " + cardNumber + string.Empty + cardSuit);
                return "00";
            }
            char[] suitChars = { '0', 'H', 'C', 'D', 'S', 'L' };
            // Suit indices 1-4 map to H, C, D, S.
            return string.Empty + RankNumberToChar(cardNumber) + suitChars[cardSuit];
        }

        /// <summary>
        /// Return the char that represents the given card's value
        /// </summary>
        /// <param name="Rank"></param>
        /// <returns></returns>
        public static char RankNumberToChar(int Rank)
        {
            // No bounds check; Rank outside 0-13 throws.
            return cardNumberChars[Rank];
        }

        /// <summary>
        /// Return the number that represents the given card's value
        /// </summary>
        /// <param name="RankChar"></param>
        /// <returns></returns>
        public static int RankCharToNumber(char RankChar)
        {
            // Starts at 1 so '0' resolves to 10, not the blank slot at 0.
            for (int i = 1; i < cardNumberChars.Length; ++i)
            {
                if (cardNumberChars[i] == RankChar)
                    return i;
            }
            Debug.LogError("Card.CardValueCharToNumber(): No such value: " + RankChar);
            return -1;
        }

        /// <summary>
        /// Instantiate a new card and puts it in the given pile
        /// </summary>
        /// <param name="cardName">name/value of the card to set</param>
        /// <param name="pile">A pile to put the card in</param>
        /// <returns></returns>
        public static GameObject CreateCard(string cardName, Pile pile, bool isRevealed = false)
        {
            // Requires the prefab at Resources/Prefabs/CardPrefab with a Card component.
            GameObject newCard = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/CardPrefab", typeof(GameObject)) as GameObject);
            newCard.transform.parent = pile.transform;

            Card cardComponent = newCard.GetComponent<Card>();
            // The card joins the pile before its identity is set, so it enters the pile unnamed.
            cardComponent.AddToPile(pile);
            cardComponent.SetIdentity(cardName);
            if (isRevealed)
                cardComponent.RevealCard();
            else
                cardComponent.ConcealCard();
            return newCard;
        }

        /// <summary>
        /// Strength order: 8 is 15, Ace 14, King 13, other ranks their own number.
        /// </summary>
        public static int ValueOfRank(int rank)
        {
            // Out-of-range ranks are only logged and still returned unchanged, including -1 from a
            // failed lookup.
            if (rank > 13 || rank < 0)
            {
                Debug.LogError("Card.ValueOfRank(): \"" + rank + "\" is now a valid rank equivilent number.");
            }

            if (rank == 8) // 8 is the highest.
            {
                return 15;
            }

            if (rank == 1) // Then Ace, then K
            {
                return 14;
            }

            return rank;
        }
    }
}
