/*
 * Jitters the object's position around where it started for a set time, mostly sideways, then
 * snaps it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s
{
	/// <summary>
	/// GameObjectShake. attach this to the object you want to shake, and it'll, well, shake 
	/// </summary>
	public class GameObjectShake : MonoBehaviour {

		public bool ActivateShake = false;
		public float duration = 3f;
		public float magnitude = 0.1f;

		IEnumerator Shake(float duration , float magnitude){
			float elapsed = 0f;

			Vector3 originalPos = transform.position;

			while(elapsed < duration){

				elapsed += Time.deltaTime;
				float percentComplete = elapsed / duration;
				// Full strength for the first 75% of the time, then fading linearly: at 87.5% the
				// damper is 1 - (3.5 - 3) = 0.5.
				float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

				float x = UnityEngine.Random.value * 2.0f - 1.0f;
				// Vertical jitter is a tenth of the horizontal range.
				float y = (UnityEngine.Random.value * 2.0f - 1.0f) * 0.1f;

				x *= magnitude*damper;
				y *= magnitude*damper;

				transform.position = originalPos + new Vector3(x, y, 0);

				yield return null;
			}

			transform.position = originalPos;
		}


		public void StartShake(float duration, float magnitude){
			StartCoroutine (Shake (duration, magnitude));
		}

		/// <summary>
		/// Uses the magnitude field with the given duration.
		/// </summary>
		public void StartShake(float duration){
			StartCoroutine (Shake (duration, magnitude));
		}

		public void StartShake(){
			StartShake (duration, magnitude);
		}
	}
}
