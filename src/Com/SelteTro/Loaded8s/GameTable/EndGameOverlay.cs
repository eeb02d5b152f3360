/*
 * Drives the end-of-game panel. Populate fills its texts from an EndGameData for the local player.
 * Open slides the panel in and then shows it, and Close hides it and slides it out. Show and Hide
 * switch the view-score image the opposite way to the panel, and blur or unblur through BlurFader.
 * SetRematchState stores the rematch mode and sets the rematch buttons. SetGameOverState later
 * reads that stored mode, so it must come after a SetRematchState call to pick the right buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.GameTable
{
	public class EndGameOverlay : MonoBehaviour 
	{
		public EndStatus endStatus;
		public Text result;
		public Text endYonies;
		public Text juicePoints;
		public GameObject teamExp;
		public Text tmxp;
		public Text exp;
		public BestHandUi bestHand;
		public SlidingUIElement slider;
		public DisappearingUIElement hider;
		public Image viewScore;
		public EndGameRematch rematch;

		private RematchState rematchState;

		public void Populate(EndGameData data, Player iAm)
		{
            endStatus.SetStatus(data.winner == iAm);

            // The bonus is added only when it is positive: amount 50 with bonus 10 gives "50 +
            // 10", and bonus 0 gives "50".
            endYonies.text = data.yonis.amount.ToString() + (data.yonis.bonus > 0 ? " + " + data.yonis.bonus : string.Empty);

            exp.text = data.xp.ToString();

			// EndGameData sets teamXp to -1 by default, so a negative value hides the team
			// experience row.
			if(data.teamXp < 0)
			{
				teamExp.SetActive(false);
			}
			else
			{
				teamExp.SetActive(true);
				tmxp.text = data.teamXp.ToString();
			}

			result.text = data.gameResult.me + " : " + data.gameResult.opponent;
			juicePoints.text = data.jp.ToString();

			// When the best hand has no card names, the best-hand widget is hidden.
			if(data.bestHand.cards == null)
				bestHand.gameObject.SetActive(false);
			else 
			{
				bestHand.gameObject.SetActive(true);
				bestHand.SetBestHand(data.bestHand.cards);
			}
		}
		
		[ContextMenu("Open")]
		public void Open(Action callback = null)
		{
			viewScore.gameObject.SetActive(false);
			// Show and the caller's callback run only after the slide-in has finished.
			slider.SlideIn(() =>
			{
				Show();
				if (callback != null) callback();
			});
		}

		public void Show()
		{
			viewScore.gameObject.SetActive(false);
			hider.Appear();
			BlurFader.BlurAll();
		}

		public void Hide()
		{
			viewScore.gameObject.SetActive(true);
			hider.Disappear();
			BlurFader.UnblurAll();
		}
		
		[ContextMenu("Close")]
		public void Close()
		{
			Hide();
			slider.SlideOut(null);
		}

		public void SetRematchState(RematchState rs, float seconds, Action callback)
		{
			rematchState = rs;
			switch(rematchState)
			{
				
				case RematchState.Rematch:
					rematch.WaitForRematch(seconds, callback);
					break;
				case RematchState.NewGame:
					rematch.GameOverState(true);
					break;
				case RematchState.None:
					rematch.GameOverState(false);
					break;
			}
		}

		public void SetGameOverState()
		{
			// Rematch and NewGame both end with the new-game button shown; None hides it.
			if (rematchState == RematchState.None)
			{
				rematch.GameOverState(false);
			}
			else
			{
				rematch.GameOverState(true);
			}
		
		}

	}
}
