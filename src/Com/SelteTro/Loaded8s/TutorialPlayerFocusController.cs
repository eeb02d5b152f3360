/*
 * Controls the tutorial highlights on five piles, numbered 0 to 4, and four arrow objects.
 * PresentGlowy records the pile it lights, and StopGlowing turns off that recorded pile. AllGlowy
 * and StopAllGlowy act on every pile and leave the record unchanged. The arrows are toggled as a
 * group, separately from the highlights.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class TutorialPlayerFocusController : MonoBehaviour {

        public TutorialGlowy pile0;
        public TutorialGlowy pile1;
        public TutorialGlowy pile2;
        public TutorialGlowy pile3;
        public TutorialGlowy pile4;

        public GameObject arrow1;
        public GameObject arrow2;
        public GameObject arrow3;
        public GameObject arrow4;

        /// <summary>
        /// 0 is a real pile here, so -1 stands for none; StopGlowing before any PresentGlowy
        /// matches no case and does nothing.
        /// </summary>
        private int curretlyGlowing = -1;

        /// <summary>
        /// The pile lit before is not stopped. PresentGlowy(1) followed by PresentGlowy(3) leaves
        /// both on, and StopGlowing turns off only pile 3.
        /// </summary>
        public void PresentGlowy(int pile) {
            curretlyGlowing = pile;
            ChangeGlowyStatus(pile, true);
        }

        public void AllGlowy() {
            pile0.Continue();
            pile1.Continue();
            pile2.Continue();
            pile3.Continue();
            pile4.Continue();
        }

        public void StopAllGlowy() {
            pile0.Stop();
            pile1.Stop();
            pile2.Stop();
            pile3.Stop();
            pile4.Stop();
        }

        /// <summary>
        /// Turns on all four arrows together; nothing here switches a single arrow.
        /// </summary>
        public void AllArrows() {
            arrow1.SetActive(true);
            arrow2.SetActive(true);
            arrow3.SetActive(true);
            arrow4.SetActive(true);
        }

        public void StopArrows() {
            arrow1.SetActive(false);
            arrow2.SetActive(false);
            arrow3.SetActive(false);
            arrow4.SetActive(false);
        }

        public void StopGlowing() {
            ChangeGlowyStatus(curretlyGlowing, false);
        }

        /// <summary>
        /// Maps indexes 0 to 4 to the fields; -1 or any other value falls through the switch with
        /// no effect.
        /// </summary>
        private void ChangeGlowyStatus(int index, bool status) {
            switch(index) {
                case 0:
                    if(status) {
                        pile0.Continue();
                    } else {
                        pile0.Stop();
                    }
                break;
                case 1:
                    if(status) {
                        pile1.Continue();
                    } else {
                        pile1.Stop();
                    }
                break;
                case 2:
                    if(status) {
                        pile2.Continue();
                    } else {
                        pile2.Stop();
                    }
                break;
                case 3:
                    if(status) {
                        pile3.Continue();
                    } else {
                        pile3.Stop();
                    }
                break;
                case 4:
                    if(status) {
                        pile4.Continue();
                    } else {
                        pile4.Stop();
                    }
                break;
            }
        }
    }
}
