using UnityEngine;

public class PulsingUIElement : MonoBehaviour {

	public float speed = 3;
	public float deltaMax = 2;
	Transform basicTransform;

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
	/// Stores the object's own Transform, not a copy, so it reads the live scale while pulsing.
	/// </summary>
	public void SetPulse()
	{
		basicTransform = transform;
		pulse = true;
	}
		
	public void StopPulse()
	{
		// basicTransform is only set by SetPulse, so calling this before SetPulse throws.
		transform.localScale = basicTransform.localScale;
		pulse = false;
	}

	void Pulse()
	{
		transform.localScale = basicTransform.localScale * Mathf.Sin(Time.deltaTime * speed - (Mathf.PI / 2)) * deltaMax
			                  + basicTransform.localScale * ( 1 + deltaMax);
	}
}
