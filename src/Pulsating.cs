using UnityEngine;

/// <summary>
/// Pulses the object's scale while enabled: it swells up to (1 + deltaMax) times its size and
/// back, speed times per second. Disabling it puts the scale back.
/// </summary>
public class Pulsating : MonoBehaviour {

	public float speed = 1f;
	public float deltaMax = 0.1f;

	Vector3 baseScale;
	float startTime;

	void OnEnable () {
		baseScale = transform.localScale;
		startTime = Time.time;
	}

	void Update () {
		// Starts at the base size: the squared sine runs from 0 to 1 and back once per pulse.
		float wave = Mathf.Sin((Time.time - startTime) * speed * Mathf.PI);
		transform.localScale = baseScale * (1f + wave * wave * deltaMax);
	}

	void OnDisable () {
		transform.localScale = baseScale;
	}
}
