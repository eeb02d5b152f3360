/*
 * Shows the two warning screens before the tutorial. The background appears first, then each
 * warning in turn, held for up to 4 seconds or until the player clicks. The turtle movie follows,
 * then the TutorialLegacy location. WaitForTimeOrInput and OnPointerClick share the acceptInput
 * and input flags.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s{
	public class WarningsController : MonoBehaviour, IPointerClickHandler {

		public DisappearingUIElement first, second, maleFemale, backGround;

		public GameObject mainPanel;

		private bool acceptInput;
		private bool input;


		public void ShowWarnings(){
			backGround.Appear (() => {
				mainPanel.SetActive (false);
				Debug.Log("First Apear");
				first.Appear(() => {

					StartCoroutine(WaitForTimeOrInput(4,() => { //delay of 4 seconds to click
						first.Disappear(() => {
							second.Appear(() => {
								StartCoroutine(WaitForTimeOrInput(4,() => {//delay of 4 seconds to click
									  second.Disappear(() => {
										Debug.Log("Run the Movie!!");
									  	MovieController.RunTurtleMovie(()=>{
											Toolbox.scene.GoToLocation(Location.TutorialLegacy);
										});
									  });
								 })
							);
							});
						});
					}));
				});
			});
		}

		/// <summary>
		/// Adds each frame's time to passed; at 60 frames per second, a 4-second wait ends after
		/// about 240 frames unless a click sets input first. Both flags are reset before the
		/// callback, so a click during this wait cannot end the next one.
		/// </summary>
		private IEnumerator WaitForTimeOrInput(float time, Action callback){
			acceptInput = true;
			float passed = 0;
			while(passed < time && !input){
				yield return null;
				passed += Time.deltaTime;
			}
			input = false;
			acceptInput = false;
			callback ();
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			eventData.Use ();
			// Clicks outside a wait are consumed but ignored.
			if (acceptInput) {
				input = true;
			}
		}
	}
}
