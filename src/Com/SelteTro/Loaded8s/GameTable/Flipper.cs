/*
 * Lets the pointer rotate the top card of the attached Pile, or flips that card outright from a
 * button. StartDrag picks the top card's FlippingUIElement and a target angle. Drag turns it by
 * vertical pointer movement until it comes within 30 degrees of the target, and EndDrag hands it
 * back through ReturnToCenter. Every entry point does nothing while the pile's card is not
 * interactable.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable
{
    [RequireComponent(typeof(Pile))]
    public class Flipper : MonoBehaviour
    {
        private Pile pile;
        private FlippingUIElement currentlyDragging;

        private RectTransform canvasRect;
        private Camera canvasCamera;

        private Vector2 lastMousePosition;
        /// <summary>
        /// The angle the current drag aims for, compared after angles above 180 are folded back.
        /// </summary>
        private float targetRotation;

        private void Start()
        {
            pile = GetComponent<Pile>();
            Canvas canvasComponent = GetComponentInParent<Canvas>().rootCanvas;
            canvasRect = canvasComponent.transform as RectTransform;
            canvasCamera = canvasComponent.worldCamera;
            if (canvasCamera == null)
            {
                canvasCamera = Camera.main;
            }
        }

        public void StartDrag()
        {
            if (!pile.cardIsInteractable)
            {
                return;
            }

            currentlyDragging = pile.top.flipper;
            Vector2 mousePoint = GetCanvasMousePoint();
            // Positions are divided by screen size, so later deltas are fractions of the screen.
            lastMousePosition = new Vector2(mousePoint.x / Screen.width, mousePoint.y / Screen.height);

            // A card within 10 degrees of zero aims for 170, and any other card aims for 10, so
            // each drag heads toward the opposite end.
            targetRotation = Mathf.Abs(currentlyDragging.rotation) < 10 ? 170 : 10;
        }

        public void Drag()
        {
            if (!pile.cardIsInteractable)
            {
                return;
            }

            if (currentlyDragging != null)
            {
                Vector2 mousePoint = GetCanvasMousePoint();
                mousePoint = new Vector2(mousePoint.x / Screen.width, mousePoint.y / Screen.height);
                Vector2 delta = mousePoint - lastMousePosition;
                // A full screen height of vertical movement equals 360 degrees; for example,
                // moving up a quarter of the height adds 90.
                currentlyDragging.rotation += delta.y * 360;

                float tempRotation = currentlyDragging.rotation;
                // Angles above 180 fold back, so 350 becomes 10 and both turning directions are
                // measured alike.
                if(tempRotation > 180)
                {
                    tempRotation = 360 - tempRotation;
                }
                // Coming within 30 degrees ends the drag early. For example, starting near zero
                // with target 170, a rotation of 145 ends it.
                if(Mathf.Abs(tempRotation - targetRotation) < 30)
                {
                    EndDrag();
                }

                lastMousePosition = mousePoint;
            }
        }

        public void EndDrag()
        {
            if (!pile.cardIsInteractable)
            {
                return;
            }

            if (currentlyDragging != null)
            {
                currentlyDragging.ReturnToCenter();
                currentlyDragging = null;
            }
        }

        public void FlipButtonClicked()
        {
            if (!pile.cardIsInteractable)
            {
                return;
            }

            Card topCard = pile.top;
            if (topCard != null)
            {
                // Goes through the revealed setter so the flip animation plays.
                topCard.revealed = !topCard.revealed;
            }
        }

        private Vector2 GetCanvasMousePoint()
        {
            Vector2 mousePoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, Input.mousePosition, canvasCamera, out mousePoint);
            return mousePoint;
        }
    }
}
