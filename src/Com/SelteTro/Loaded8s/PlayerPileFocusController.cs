/*
 * Controls highlight effects on the player's five piles, addressed by index 0 to 4, plus four
 * arrow objects that are always shown or hidden together. Single-pile highlighting goes through
 * PresentGlowy and StopGlowing, which share the remembered index. SetGlowies sets every pile at
 * once from a flag array. Every per-pile change goes through ChangeGlowyStatus, which maps an
 * index to the matching TutorialGlowy.
 */
namespace Com.SelteTro.Loaded8s
{
    using UnityEngine;

    public class PlayerPileFocusController : MonoBehaviour
    {
        #region Local variables/Attributes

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
        /// Index last passed to PresentGlowy; it stays -1 until then, which ChangeGlowyStatus
        /// ignores, so StopGlowing before any PresentGlowy does nothing.
        /// </summary>
        private int curretlyGlowing = -1;

        #endregion Local variables/Attributes

        #region Public Methods

        /// <summary>
        /// Starts the given pile's glow without stopping the previously presented one, then
        /// remembers the new index for StopGlowing.
        /// </summary>
        public void PresentGlowy(int pile)
        {
            this.curretlyGlowing = pile;
            this.ChangeGlowyStatus(pile, true);
        }

        /// <summary>
        /// Continues all five glows without touching the remembered index.
        /// </summary>
        public void AllGlowy()
        {
            this.pile0.Continue();
            this.pile1.Continue();
            this.pile2.Continue();
            this.pile3.Continue();
            this.pile4.Continue();
        }

        public void StopAllGlowy()
        {
            this.pile0.Stop();
            this.pile1.Stop();
            this.pile2.Stop();
            this.pile3.Stop();
            this.pile4.Stop();
        }

        /// <summary>
        /// Shows all four arrows at once; StopArrows hides them together.
        /// </summary>
        public void AllArrows()
        {
            this.arrow1.SetActive(true);
            this.arrow2.SetActive(true);
            this.arrow3.SetActive(true);
            this.arrow4.SetActive(true);
        }

        public void StopArrows()
        {
            this.arrow1.SetActive(false);
            this.arrow2.SetActive(false);
            this.arrow3.SetActive(false);
            this.arrow4.SetActive(false);
        }

        public void StopGlowing()
        {
            this.ChangeGlowyStatus(this.curretlyGlowing, false);
        }

        /// <summary>
        /// Requires exactly five flags, one per pile in order; any other length logs an error and
        /// changes nothing. For example, {true, false, false, false, true} runs piles 0 and 4 and
        /// stops 1 to 3. The remembered index is not updated.
        /// </summary>
        public void SetGlowies(bool[] pilesGlowyStatuses)
        {
            if (pilesGlowyStatuses.Length != 5)
            {
                Debug.LogError("TutorialPlayerFocusController.SetGlowies(): Given array is not of length 5");
                return;
            }

            for (int i = 0; i < pilesGlowyStatuses.Length; i++)
            {
                this.ChangeGlowyStatus(i, pilesGlowyStatuses[i]);
            }
        }

        #endregion Public Methods

        #region Private methods

        /// <summary>
        /// Continue starts a glow and Stop ends it. An index outside 0 to 4 matches no case and is
        /// ignored.
        /// </summary>
        private void ChangeGlowyStatus(int index, bool status)
        {
            switch (index)
            {
                case 0:
                    if (status)
                    {
                        this.pile0.Continue();
                    }
                    else
                    {
                        this.pile0.Stop();
                    }
                    break;

                case 1:
                    if (status)
                    {
                        this.pile1.Continue();
                    }
                    else
                    {
                        this.pile1.Stop();
                    }
                    break;

                case 2:
                    if (status)
                    {
                        this.pile2.Continue();
                    }
                    else
                    {
                        this.pile2.Stop();
                    }
                    break;

                case 3:
                    if (status)
                    {
                        this.pile3.Continue();
                    }
                    else
                    {
                        this.pile3.Stop();
                    }
                    break;

                case 4:
                    if (status)
                    {
                        this.pile4.Continue();
                    }
                    else
                    {
                        this.pile4.Stop();
                    }
                    break;
            }
        }
    }

    #endregion Private methods
}
