/*
 * Shows a level-up popup. Once the game exists it listens for player data updates, and when the
 * level-up flag is set it asks the server to clear the flag, writes the new level into the text
 * and runs a coroutine that shows and scales the popup, then hides it after step1 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s{
	public class LevelUpUI : AdvancedBehaviour {
		public ScalingUIElement scaler;
		public DisappearingUIElement duie;
		public Text levelText;
		public float scaleTo;
		public float step1 = 5f;

		private static System.Action<PlayerDataResponse> aee;

		private void OnEnable(){
			// Subscribes only once the game is available; OnDisable unsubscribes.
			Toolbox.WaitForGame(() => {
				Toolbox.game.onPlayerDataUpdated += LevelUp;
			});
		}

		private void OnDisable(){
			if(Toolbox.game != null){
				Toolbox.game.onPlayerDataUpdated -= LevelUp;
			}
		}

		public void LevelUp(){
			if(Toolbox.game.playerData.levelUp){
				// The reply is handled on its own, and the popup runs without waiting for it;
				// error types other than the two listed show nothing.
				Toolbox.network.ResetLevelUp((PlayerDataResponse res) => {
					switch(res.error){
						case ErrorType.ALL_FINE:
							break;
						case ErrorType.PERLIMINARY:
							Toolbox.message.OK("no-token",null);
							break;
						case ErrorType.NETWORK:
							Toolbox.message.OK("network-error-1",null);
							Debug.Log("Network error occured during attampt to register, try again later");
							break;
					}
				});
				if(levelText != null){
					levelText.text = Toolbox.game.playerData.level.ToString();
				} else {
					Debug.LogError("Text element is null");
				}
				StartCoroutine(LevelUpCo());
			}
		}
		/// <summary>
		/// Waits on AquireFirewallSemaphore and then until loading ends before showing anything.
		/// </summary>
		IEnumerator LevelUpCo(){
			yield return new AquireFirewallSemaphore();
			while(Toolbox.loading.isLoading){
				yield return null;
			}
			duie.Appear();
			scaler.Scale(scaleTo);
			float nextStepTime = Time.time + step1;
			while(Time.time < nextStepTime){
				yield return null;
			}
			duie.GetOut();
		}
	}
}
