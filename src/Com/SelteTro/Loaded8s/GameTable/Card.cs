/*
 * Turns a UI element into a playing card that can be dragged between piles, tapped to flip and
 * eased back to a resting point. Event-system pointer callbacks drive the drag: the card follows
 * the pointer in root-canvas units. On release it joins the first interactable Pile whose centre,
 * or one of whose cards' centres, lies under it; otherwise it glides back to lastPosition. The
 * face is flipped through a FlippingUIElement, whose flip-state event toggles the cover here and
 * is raised again as onFlipStateChanged.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Com.SelteTro.Loaded8s.GameTable
{
    [ExecuteInEditMode]
    public class Card : AdvancedBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        private UnityEngine.UI.Image _cover;
        [SerializeField]
        private UnityEngine.UI.Image _me;

        public UnityEngine.UI.Image cover { get { return _cover; } }
        public UnityEngine.UI.Image me { get { return _me; } }

        private bool _revealed = true;
        public bool revealed
        {
            get { return _revealed; }
            // The setter always starts the animation, even when the value is unchanged; the cover
            // itself changes only when flipper raises its flip-state event back into SetState.
            set
            {
                _revealed = value;

                flipper.ChangeRevealAndAnimate(value);
            }
        }

        private bool _interactable = false;
        public bool interactable
        {
            get
            {
                return _interactable;
            }
            // Every false assignment calls flipper.ReturnToCenter, even when the card was already
            // non-interactable.
            set
            {
                _interactable = value;
                if(!interactable)
                {
                    flipper.ReturnToCenter();
                }
            }
        }

        /**
         * Flipping UI element for the front of the card.
         */
        public FlippingUIElement flipper;

        public CardEvent onCardClicked;
        public CardEvent onFlipStateChanged;

        /**
         * The last position that the mouse was at.
         * This is in the pixelated space of the last Canvas the Card was dragged into.
         */
        private Vector2 lastMousePosition;

        /// <summary>
        /// Root canvas geometry and camera are cached in Start; GetCanvasMousePoint and the hit
        /// tests in OnEndDrag depend on them.
        /// </summary>
        private RectTransform canvasRect;
        private Camera canvasCamera;

        private RectTransform _myRect;
        private RectTransform myRect
        {
            get
            {
                if (_myRect == null)
                {
                    _myRect = this.transform as RectTransform;
                }
                return _myRect;
            }
        }

        /**
         * Where the card should return to when UI interactions end.
         */
        private Vector3 lastPosition;

        /// <summary>
        /// While dragging is true, Update stops easing so only the pointer moves the card. tapTime
        /// holds the Time.time of the last press, and 0 means no press is pending.
        /// </summary>
        private bool dragging = false;
        private float tapTime = 0;

        void Start()
        {
            Canvas canvasComponent = GetComponentInParent<Canvas>().rootCanvas;
            canvasRect = canvasComponent.transform as RectTransform;
            // A canvas with no worldCamera, such as a Screen Space - Overlay one, falls back to
            // Camera.main.
            canvasCamera = canvasComponent.worldCamera;
            if (canvasCamera == null)
            {
                canvasCamera = Camera.main;
            }
        }

        void Update()
        {
            if (!dragging)
            {
                // Each frame covers deltaTime*10 of the remaining gap. For example, a card 100
                // units away at deltaTime 0.02 moves 20 units, then 16 on the next frame.
                Vector3 dist = lastPosition - myRect.anchoredPosition3D;
                myRect.anchoredPosition3D += dist * Time.deltaTime * 10;
            }
        }

        void OnEnable()
        {
            Debug.Log("Enabled on " + this.name);
            // Paired with the unsubscribe in OnDisable, so a disabled card ignores flip events.
            flipper.onFlipStateChanged += SetState;
        }

        void OnDisable()
        {
            Debug.Log("Disable on " + this.name);
            flipper.onFlipStateChanged -= SetState;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }

            dragging = true;
            // Seeding the last point here makes the first OnDrag delta relative to where the drag
            // began.
            lastMousePosition = GetCanvasMousePoint();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }

            Vector2 mousePoint = GetCanvasMousePoint();
            Vector2 delta = mousePoint - lastMousePosition;
            // The delta, in root-canvas local units, is added to localPosition, so the card keeps
            // its offset from the pointer instead of jumping to it.
            this.transform.localPosition += new Vector3(delta.x, delta.y, 0);
            lastMousePosition = mousePoint;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Cleared before the interactable check, so a card made non-interactable mid-drag
            // still resumes easing in Update.
            dragging = false;
            if (!interactable)
            {
                return;
            }

            /**
             * If we end in a pile, put this card into that pile
             */
            foreach (Pile pile in Pile.currentlyInteractable)
            {
                RectTransform pileRect = pile.transform as RectTransform;
                // Projects the pile's rect centre to screen space and asks whether it falls inside
                // this card's rect; the first pile that matches takes the card.
                Vector3 pileCenter = canvasCamera.WorldToScreenPoint(pile.transform.TransformPoint(pileRect.rect.center));
                if (RectTransformUtility.RectangleContainsScreenPoint(myRect, pileCenter, canvasCamera))
                {
                    pile.PlaceCard(this);
                    return;
                }

                //If we're dragging over any card in the pile, we'll put this card
                //into that pile.
                foreach (Card card in pile.cardsInPile)
                {
                    RectTransform cardRect = card.transform as RectTransform;
                    Vector3 cardCenter = canvasCamera.WorldToScreenPoint(card.transform.TransformPoint(cardRect.rect.center));
                    if (RectTransformUtility.RectangleContainsScreenPoint(myRect, cardCenter, canvasCamera))
                    {
                        pile.PlaceCard(this);
                        return;
                    }
                }
            }

            // No pile matched, so the card heads back to its resting point.
            ReturnToPile();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            tapTime = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A press released within 0.2 seconds counts as a tap and toggles the face, with the
            // same effect as the revealed setter.
            if (interactable && (Time.time - tapTime) < .2f)
            {
                Debug.Log(revealed + " " + flipper.flipped);
                _revealed = !_revealed;
                flipper.ChangeRevealAndAnimate(_revealed);
            }

            // onCardClicked fires on any release that follows a press with no pointer exit,
            // whether or not the card is interactable and however long the press lasted.
            if (tapTime > 0 && onCardClicked != null)
            {
                onCardClicked(this);
            }
            tapTime = 0;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the card cancels the pending press, so a later release neither counts as a
            // tap nor raises onCardClicked.
            tapTime = 0;
        }

        public void MoveToPosition(Vector3 position)
        {
            // Ends any drag and makes position the new resting point, which both AnimateMove and
            // Update's easing then pull toward.
            dragging = false;
            lastPosition = position;
            ReturnToPile();
        }

        public void ReturnToPile()
        {
            // Outside play mode no coroutine is started, and the card is placed at once.
            if (Application.isPlaying)
            {
                StartCoroutine(AnimateMove(lastPosition));
            }
            else
            {
                myRect.anchoredPosition3D = lastPosition;
            }
        }

        public void BlackenCard()
        {
            me.color = Color.grey;
            cover.color = Color.grey;
        }

        public void WhitenCard()
        {
            me.color = Color.white;
            cover.color = Color.white;
        }

        public void SwitchCard(Card newCard)
        {
            // Only art and name are copied. The name matters because HandEvaluator reads rank and
            // suit from its first two characters, and CardsController finds cards by name.
            me.sprite = newCard.me.sprite;
            cover.sprite = newCard.cover.sprite;
            this.name = newCard.name;
        }

        private void SetState(bool flip)
        {
            Debug.Log("Flipping");
            // The cover is shown exactly when flip is true; a null cover is skipped, but the event
            // still fires.
            if (cover != null)
            {
                cover.gameObject.SetActive(flip);
            }

            if (onFlipStateChanged != null)
            {
                onFlipStateChanged(this);
            }
        }

        private Vector2 GetCanvasMousePoint()
        {
            Vector2 mousePoint;
            // Converts the screen pointer position into the root canvas's local space using the
            // cached camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, canvasCamera, out mousePoint);
            return mousePoint;
        }

        IEnumerator AnimateMove(Vector3 position)
        {
            yield return new AquireDriveThroughSemaphore();

            Vector3 positionDelta;
            do
            {
                // The gap is measured before each step, so the loop ends one step after the gap
                // reaches 1 unit or less, and the final assignment removes what is left.
                positionDelta = position - myRect.anchoredPosition3D;
                myRect.anchoredPosition3D += positionDelta * Time.deltaTime * 10;
                yield return null;
            } while (positionDelta.magnitude > 1);
            myRect.anchoredPosition3D = position;
        }
    }
}
