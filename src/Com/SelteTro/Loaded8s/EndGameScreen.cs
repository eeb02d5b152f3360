/*
 * Fills and shows the end-of-game panel. SetUi writes the result texts and passes the win flag to
 * EndStatus and the cards to BestHandUi. SlideIn and SlideOut animate the panel behind a shared
 * flag, while Appear and Disappear show it in place with a blur and leave that flag alone.
 */
using UnityEngine;
using System;
using Com.SelteTro.Loaded8s.GameTable;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    public class EndGameScreen : MonoBehaviour
    {        
        public EndStatus endStatus;
        public Text result;
        public Text endYonies;
        public Text juicePoints;
        public GameObject teamExp;
        public Text tmxp;
        public Text exp;
        public BestHandUi bestHand;
        public SlidingUIElement sui;
        public DisappearingUIElement dui;
        public Image viewScore;        
        bool isEndGameScreen = false;
        public void SetUi(bool won, string yonies, string bonusYonis, string juice, string teamXp, string xp, string bestHandType, string winBy, string[] bestHandCards)
        {
            this.endStatus.SetStatus(won);                       

            this.endYonies.text = yonies;
            // bonusYonis and winBy must parse as integers, or int.Parse throws.
            if (int.Parse(bonusYonis) > 0)
                this.endYonies.text += " + " + bonusYonis;

            this.exp.text = xp;
            // The string -1 means no team experience, and teamExp is then left untouched.
            if (!teamXp.Equals("-1"))
                SetTeam(teamXp);
            if(int.Parse(winBy) != -1)
            {
                // winBy 3 gives (5+3)/2 = 4 against 5-4 = 1, shown as 4 : 1 on a win and 1 : 4 on
                // a loss.
                int myScore = (5 + int.Parse(winBy)) / 2;
                int myOpp = 5 - myScore;
                this.result.text = won ? " " + myScore + " : " + myOpp + " " : " " + myOpp + " : " + myScore + " ";
            }
            else
            {
                this.result.text = string.Empty;
            }
            this.juicePoints.text = juice;       

            // A null card list falls back to a fixed hand.
            if (bestHandCards == null)                
                this.bestHand.SetBestHand(new string[]{ "8C", "8D", "QD", "QC", "QS"});
            else
                this.bestHand.SetBestHand(bestHandCards);
        }
        void SetTeam(string txp)
        {
            teamExp.SetActive(true);
            tmxp.text = txp;
        }

        public void SlideIn()
        {
        
			// The flag makes repeated SlideIn calls no-ops until SlideOut runs.
			if(!isEndGameScreen)
			{
	        	isEndGameScreen = true;
	        	viewScore.gameObject.SetActive(false);
	        	dui.Appear();
				sui.SlideIn();
			}
        }

        public void SlideOut()
        {			
			if(isEndGameScreen)
			{
	        	// Disappear runs only once the slide-out finishes, but the flag is cleared at
	        	// once.
	        	sui.SlideOut(delegate { 
					dui.Disappear();
				});
				isEndGameScreen = false;
			}
        }

		public void Appear()
		{
			viewScore.gameObject.SetActive(false);
			dui.Appear();
			BlurFader.BlurAll();
		}

		public void Disappear()
		{
			viewScore.gameObject.SetActive(true);
			dui.Disappear();
			BlurFader.UnblurAll();
		}
    }
}
