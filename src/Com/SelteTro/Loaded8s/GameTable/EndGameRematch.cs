/*
 * Switches the rematch area between two layouts. WaitForRematch shows the timer and the rematch
 * button and runs the countdown with its callback. GameOverState hides both and shows the new-game
 * button only when asked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.GameTable
{
	public class EndGameRematch : MonoBehaviour
	{

		public Timer timer;

		public GameObject rematchButton;
		public GameObject newGameButton;

		public void GameOverState(bool showNewGame)
		{
			timer.gameObject.SetActive(false);
			rematchButton.SetActive(false);
			newGameButton.SetActive(showNewGame);
		}

		public void WaitForRematch(float seconds, System.Action callback)
		{
			timer.gameObject.SetActive(true);
			timer.RunTimer(seconds, callback);
			rematchButton.SetActive(true);
			newGameButton.SetActive(false);
		}
	}
}
