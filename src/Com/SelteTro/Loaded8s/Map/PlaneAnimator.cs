using System;
using System.Collections;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.Map {
/// <summary>
/// Flies its object in a straight line across the map, nose first.
/// </summary>
public class PlaneAnimator : MonoBehaviour {

	/// <summary>
	/// Seconds a flight takes, whatever its length.
	/// </summary>
	public float duration = 3f;

	public void Fly (Vector3 from, Vector3 to, Action onArrived) {
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(FlyRoute(from, to, onArrived));
	}

	IEnumerator FlyRoute (Vector3 from, Vector3 to, Action onArrived) {
		// The plane's art points up (local y), so that axis is turned along the route.
		transform.up = to - from;
		transform.position = from;

		float progress = 0f;
		while (progress < 1f) {
			yield return null;
			progress += Time.deltaTime / duration;
			transform.position = Vector3.Lerp(from, to, progress);
		}
		transform.position = to;

		if (onArrived != null) {
			onArrived();
		}
	}
}
}
