/*
 * Holds a stack of cards in the UI. A static map shared by all piles records which pile holds each
 * card, so PlaceCard moves a card by first removing it from its old pile. Adding a card reparents
 * it, sizes it to the pile, offsets it by placementOffset times its index, hooks its click and
 * flip events, and recounts revealed and hidden cards before raising onCardPlaced. Clicks on the
 * pile or on any of its cards raise onPileClicked only while the pile is interactable. Update
 * watches interactable and keeps the static currentlyInteractable list and the eye-catcher image
 * in step with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class Pile : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Shared by all piles. Update adds a pile only when OnEnable has not added it already.
        /// </summary>
        public static List<Pile> currentlyInteractable = new List<Pile>();
        /// <summary>
        /// Maps each placed card to the pile that holds it. PlaceCard reads it to find the old
        /// pile, and Reset removes the entries for destroyed cards.
        /// </summary>
        private static Dictionary<Card, Pile> cardPileRef = new Dictionary<Card, Pile>();
        public Card top
        {
            // The last list entry is the top card; an empty pile gives null.
            get { return cardsInPile.Count > 0 ? cardsInPile[cardsInPile.Count - 1] : null; }
        }

        public int count
        {
            get { return cardsInPile.Count; }
        }

        public bool cardIsInteractable
        {
            get { return _cardIsInteractable;}
            // Setting this pushes the value to every card now in the pile, and AddCard applies it
            // to cards added later.
            set
            {
                _cardIsInteractable = value;
                SetInteractableOnCards();
            }
        }

        public int revealedCount
        {
            get { return _revealedCount; }
        }


        public int nonRevealedCount
        {
            get { return _nonRevealedCount; }
        }

        private bool _cardIsInteractable;
        private int _revealedCount, _nonRevealedCount;

        public List<Card> cardsInPile;
        public bool interactable;

        public PileEvent onPileClicked;
        public CardPlacementEvent onCardPlaced;

        public PileEvent onCardFlipped;

        [SerializeField] private Vector3 placementOffset;

        [SerializeField] private Image eyeCatcher;



        //Cache variables
        private RectTransform myRect;

        /// <summary>
        /// The last interactable value that Update saw, so a change made by another script is
        /// noticed on the next frame.
        /// </summary>
        private bool knowInteractable;

        // Use this for initialization
        void Start()
        {
            myRect = transform as RectTransform;
            // Copying the value here stops Update from treating the starting inspector value as a
            // change.
            knowInteractable = interactable;
            InteractableChanged();
            // The list is created in Start unless it is already there, so cards set in the
            // inspector or placed before Start stay in the pile.
            if (cardsInPile == null)
                cardsInPile = new List<Card>();
        }

        // Update is called once per frame
        void Update()
        {
            if (knowInteractable != interactable)
            {
                knowInteractable = interactable;
                // When interactable turns off, the pile is removed; List.Remove does nothing when
                // the pile is not in the list.
                if (interactable && !currentlyInteractable.Contains(this))
                    currentlyInteractable.Add(this);
                else if (!interactable)
                    currentlyInteractable.Remove(this);
                InteractableChanged();
            }
        }

        private void OnEnable()
        {
            if(interactable)
                currentlyInteractable.Add(this);
        }

        private void OnDisable()
        {
            if(currentlyInteractable.Contains(this))
                currentlyInteractable.Remove(this);
        }

        public void PlaceCard(Card card)
        {
            // A card already on this pile is left alone: it is not added again and no events are
            // raised.
            if (cardPileRef.ContainsKey(card))
            {
                Pile oldPile = cardPileRef[card];
                if (oldPile != this)
                {
                    // The old pile unhooks the card's events before this pile hooks them, so the
                    // card never reports to two piles.
                    oldPile.RemoveCard(card);
                    cardPileRef[card] = this;
                    AddCard(card);
                }
            }
            else
            {
                cardPileRef.Add(card, this);
                AddCard(card);
            }
        }

        private void AddCard(Card card)
        {
            cardsInPile.Add(card);
            card.onCardClicked += CardOnMeClicked;
            card.onFlipStateChanged += CardFlipStateChagned;
            card.transform.SetParent(transform);

            RectTransform cardRect = card.transform as RectTransform;

            // The card takes the pile's size. myRect is assigned in Start, so this needs the pile
            // to have started.
            cardRect.sizeDelta = myRect.sizeDelta;
            card.interactable = _cardIsInteractable;

            // Each card is offset by its index: with an offset of (0, 10, 0), the third card goes
            // to (0, 20, 0).
            Vector3 position = placementOffset * (cardsInPile.Count - 1);
            card.MoveToPosition(position);
            ChangeEyeCatcherPosition();
            // The flip counters are recounted from scratch, as RemoveCard does for the old pile.
            UpdateFlipCounters();

            if (onCardPlaced != null)
                onCardPlaced(card, this);
        }

        private void UpdateFlipCounters()
        {
            _revealedCount = 0;
            _nonRevealedCount = 0;
            foreach (Card c in cardsInPile)
            {
                // SinglePlayerController reads these counts to allow a pile only while it has
                // fewer than 3 revealed or fewer than 2 hidden cards.
                if (c.revealed)
                    _revealedCount++;
                else
                    _nonRevealedCount++;
            }
        }

        private void RemoveCard(Card card)
        {
            // Only this pile's list and handlers change here. The caller updates cardPileRef, and
            // the new pile reparents and moves the card.
            cardsInPile.Remove(card);
            card.onCardClicked -= CardOnMeClicked;
            card.onFlipStateChanged -= CardFlipStateChagned;
            ChangeEyeCatcherPosition();
            UpdateFlipCounters();
        }

        //On a card clicked implementation
        private void CardOnMeClicked(Card card)
        {
            // Clicking a card on the pile counts as clicking the pile itself, with the same
            // interactable check.
            if (interactable && onPileClicked != null)
                onPileClicked(this);
        }

        private void CardFlipStateChagned(Card card)
        {
            UpdateFlipCounters();
            if (onCardFlipped != null)
                onCardFlipped(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && onPileClicked != null)
                onPileClicked(this);
        }

        /// <summary>
        /// Destroys the card objects, drops them from the static cardPileRef map and recounts.
        /// </summary>
        public void Reset()
        {
            while (cardsInPile.Count > 0)
            {
                // The card is read from index 0 for both the Destroy call and the map removal,
                // before RemoveAt shifts the list.
                Destroy(cardsInPile[0].gameObject);
                cardPileRef.Remove(cardsInPile[0]);
                cardsInPile.RemoveAt(0);
            }
            UpdateFlipCounters();
        }

        private void InteractableChanged()
        {
            ChangeEyeCatcherPosition();
        }

        private void ChangeEyeCatcherPosition()
        {
            if (eyeCatcher != null)
            {
                eyeCatcher.gameObject.SetActive(interactable);
                // The eye catcher sits at the top card, or at the base when the pile is empty:
                // with three cards it goes to placementOffset times 2.
                Vector3 position = placementOffset * (cardsInPile.Count > 0 ? cardsInPile.Count - 1 : 0);
                (eyeCatcher.transform as RectTransform).anchoredPosition3D = position;
                // Making it the last sibling draws it above the cards.
                eyeCatcher.transform.SetAsLastSibling();
            }
        }

        private void SetInteractableOnCards()
        {
            foreach (Card c in cardsInPile)
                c.interactable = _cardIsInteractable;
        }

        [ContextMenu("Move cards to pile")]
        private void PlaceCardsImediatly()
        {
            for (int c = 0; c < cardsInPile.Count; c++)
            {
                Card card = cardsInPile[c];
                Vector3 position = placementOffset * c;
                card.transform.SetParent(transform);
                card.MoveToPosition(position);
            }
        }
    }
}
