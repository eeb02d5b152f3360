/*
 * Shows tutorial text in a box that appears and disappears through DisappearingUIElement, flows
 * the text into messageBox, and can show a pointing hand once the flow ends. flowing turns true
 * only when the flow's completion callback runs. A click before that finishes the flow at once,
 * and a click after it tells TutorialDispatcher the message is done. The box takes raycasts only
 * after it has fully appeared, and stops taking them once it has disappeared.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s
{
    [RequireComponent(typeof(DisappearingUIElement))]
    public class TutorialMessage : MonoBehaviour, IPointerClickHandler {

        private DisappearingUIElement _concealer;
        /// <summary>
        /// Looks the component up once and caches it; RequireComponent ensures that the lookup
        /// finds one.
        /// </summary>
        private DisappearingUIElement concealer {
            get {
                if(_concealer == null) {
                    _concealer = GetComponent<DisappearingUIElement>();
                }
                return _concealer;
            }
        }

        public LineFitter messageBox;
        public Image hand;

        private bool flowing;
        private bool showHand;

        /// <summary>
        /// The box starts hidden from raycasts and not interactable, with the hand off, so clicks
        /// cannot reach it until it has been presented.
        /// </summary>
        private void Start() {
            concealer.group.blocksRaycasts = false;
            concealer.group.interactable = false;
            hand.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only sets a flag, which is read when the current text finishes flowing. ChagneMessage
        /// and PresentMessage both reset the flag, so call ShowHand after them. If the text has
        /// already finished, the hand waits for the next message.
        /// </summary>
        public void ShowHand() {
            showHand = true;
        }

        public void ChagneMessage(string message) {
            flowing = false;
            hand.gameObject.SetActive(false);
            showHand = false;

            messageBox.FlowingText(message, delegate() { 
                if(showHand) {
                    hand.gameObject.SetActive(true);    
                }                
                flowing = true; 
            });
        }

        public void PresentBox(Action callback) {
            showHand = false;
            // The caller's callback runs before raycasts are enabled, once the box has fully
            // appeared.
            concealer.Appear(delegate() {
                callback();
                concealer.group.blocksRaycasts = true;
                concealer.group.interactable = true;
            });
        }

        public void ConcealBox(Action callback) {
            hand.gameObject.SetActive(false);
            showHand = false;
            concealer.Disappear(delegate() {
                callback();
                concealer.group.blocksRaycasts = false;
                concealer.group.interactable = false;
                // The text is cleared only after the box has disappeared, so the next appearance
                // starts empty.
                messageBox.FlowingText(string.Empty, null);
            });
        }

        public void PresentMessage(string message, float time = 10f) {
            flowing = false;
            hand.gameObject.SetActive(false);
            showHand = false;

            messageBox.FlowingText(message, delegate() { 
                if(showHand) {
                    hand.gameObject.SetActive(true);    
                }                
                flowing = true; 
            });

            concealer.Appear(delegate() {
                concealer.group.blocksRaycasts = true;
                concealer.group.interactable = true;
            });
        }

        /// <summary>
        /// While the text is still flowing, a click only skips to the end; a second click is needed
        /// to move on.
        /// </summary>
        public void OnPointerClick (PointerEventData eventData)
        {
            if(!flowing) {
                messageBox.FinishFlowing();
            } else {
                TutorialDispatcher.MessageFinished();
            }
        }
    }
}
