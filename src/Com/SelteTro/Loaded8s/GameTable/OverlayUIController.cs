/*
 * Acts as the front for the table's overlay UI. It passes calls on to the waiting banner, the two
 * profile blocks and the end-game overlay. It also turns button clicks into the onExitClicked,
 * onNewGameClicked and onRematchClicked actions, and each action is called only when it has been
 * set.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable {
	public class OverlayUIController : MonoBehaviour {

		public DisappearingUIElement waitingForPlayer;
		public EndGameOverlay endGameOverlay;
		public ProfileBlock player, opponent;
		
		public System.Action onExitClicked;
		
		public System.Action onNewGameClicked;
		public System.Action onRematchClicked;
		
		public void ShowWaitingForPlayer() {
			waitingForPlayer.Appear();
		}

		public void HideWaitingForPlayer() {
			waitingForPlayer.Disappear();
		}
		
		public void SetPlayerData(PlayerData p) {
			player.Populate(p);
		}
		
		public void SetOpponentData(GamePlayerData o) {
			opponent.Populate(o);
		}

		public void SetOpponentYonis(int yonis)
		{
			opponent.SetYonis(yonis);
		}


		/// <summary>
		/// The overlay is populated only after it has slid in, but the rematch state is set at
		/// once. rematchTime is in milliseconds and integer division drops the remainder, so 15500
		/// gives a 15-second countdown. When the countdown ends, SetGameOverState switches the
		/// buttons to match the stored rematch mode.
		/// </summary>
		public void OpenEndGameScreen(EndGameData data, Player iAm, RematchState rematchState) {
			endGameOverlay.Open(() => {
				endGameOverlay.Populate(data, iAm);
			});
			endGameOverlay.SetRematchState(rematchState, data.rematchTime / 1000, endGameOverlay.SetGameOverState);
		}
		
		public void CloseEndGameScreen() {
			endGameOverlay.Close();
		}
		
		public void SetGameOverState() {
			endGameOverlay.SetGameOverState();
		}

		public void SetRematchPendingState() {
		}
		
		public void ExitButtonClicked() {
			if (onExitClicked != null) onExitClicked();
		}
		
		public void HidePlayers() {
			player.Hide();
			opponent.Hide();
		}
		
		public void ShowPlayers() {
			player.Show();
			opponent.Show();
		}
		
		public void NewGame() {
			if(onNewGameClicked != null) onNewGameClicked();
		}
		
		public void Rematch() {
			if(onRematchClicked != null) onRematchClicked();
		}
		
		
	}
	
}
