/*
 * Switches the highlight on five tutorial piles, numbered 1 to 5. PresentGlowy records the pile it
 * lights, and StopGlowing turns off that recorded pile, so the two are meant to be used as a pair.
 * AllGlowy and StopAllGlowy act on all five piles and leave the record unchanged.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class TutorialGlowyController : MonoBehaviour {

        public TutorialGlowy pile1;
        public TutorialGlowy pile2;
        public TutorialGlowy pile3;
        public TutorialGlowy pile4;
        public TutorialGlowy pile5;

        /// <summary>
        /// -1 means nothing has been presented yet. Calling StopGlowing before any PresentGlowy
        /// matches no case and does nothing.
        /// </summary>
        private int curretlyGlowing = -1;

        /// <summary>
        /// The previously recorded pile is not stopped first. PresentGlowy(2) followed by
        /// PresentGlowy(4) leaves both lit, and StopGlowing then turns off only pile 4.
        /// </summary>
        public void PresentGlowy(int pile) {
            curretlyGlowing = pile;
            ChangeGlowyStatus(pile, true);
        }

        public void AllGlowy() {
            pile1.Continue();
            pile2.Continue();
            pile3.Continue();
            pile4.Continue();
            pile5.Continue();
        }

        /// <summary>
        /// The recorded pile is kept, so a later StopGlowing calls Stop on that pile again.
        /// </summary>
        public void StopAllGlowy() {
            pile1.Stop();
            pile2.Stop();
            pile3.Stop();
            pile4.Stop();
            pile5.Stop();
        }

        public void StopGlowing() {
            ChangeGlowyStatus(curretlyGlowing, false);
        }

        /// <summary>
        /// Maps indexes 1 to 5 to the fields; any other index, such as 0 or -1, falls through the
        /// switch and changes nothing.
        /// </summary>
        private void ChangeGlowyStatus(int index, bool status) {
            switch(index) {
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
                case 5:
                    if(status) {
                        pile5.Continue();
                    } else {
                        pile5.Stop();
                    }
                break;
            }
        }
    }
}
