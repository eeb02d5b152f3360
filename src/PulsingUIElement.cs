using UnityEngine;

public class PulsingUIElement : MonoBehaviour {

	public float speed = 3;
	public float deltaMax = 2;
	Vector3 basicScale;

	float time = 0f;
	bool pulse = false;

	void Awake()
	{
	}

	void Update()
	{
		if( pulse ){
			Pulse();
		}
	}

	/// <summary>
	/// Saves the scale to pulse from and return to, and starts the pulse at it; a call while
	/// pulsing keeps the saved scale.
	/// </summary>
	public void SetPulse()
	{
		if( !pulse ){
			basicScale = transform.localScale;
			time = 0f;
		}
		pulse = true;
	}
		
	public void StopPulse()
	{
		// Only a pulse has a saved scale to return to.
		if( pulse ){
			transform.localScale = basicScale;
		}
		pulse = false;
	}

	void Pulse()
	{
		time += Time.deltaTime;
		transform.localScale = basicScale * Mathf.Sin(time * speed - (Mathf.PI / 2)) * deltaMax
			                  + basicScale * ( 1 + deltaMax);
	}
}
