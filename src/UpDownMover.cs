using UnityEngine;

/// <summary>
/// Moves the object only along Y around its start position.
/// </summary>
public class UpDownMover : MonoBehaviour {
	Vector3 orig;
	float current;
	public bool opposite;
	public float deltaMax = 3f;
	public float speed = 1;

	public enum MovementType
	{
		Sinusoidal,
		Curve
	}

	public MovementType movementType;
	public AnimationCurve movementCurve;

	// Use this for initialization
	void Start () {
		orig = this.transform.position;
		// Starting from Time.time makes the phase depend on when the object starts.
		current = Time.time;
		Canvas canvas = this.GetComponent<Canvas> ();
		if (canvas != null) {
			canvas.worldCamera = Camera.main;
		}
	}
	
	// Update is called once per frame
	void Update () {
		current += Time.deltaTime*speed*(opposite?-1:1);
		switch (movementType) {
		case MovementType.Sinusoidal:
			// Stays within ±deltaMax of orig.y, repeating every 2π/speed seconds.
			this.transform.position = orig + new Vector3 (0, Mathf.Sin (current) * deltaMax, 0);
			break;
		case MovementType.Curve:
			// Keeps the place within the whole number below: 3.25 gives 0.25 and, running
			// backward, -0.25 gives 0.75.
			float time = (current % 1 + 1) % 1;
			this.transform.position = orig + new Vector3 (0, movementCurve.Evaluate (time), 0);
			break;
		}
	}
}
