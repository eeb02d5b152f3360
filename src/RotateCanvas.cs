using UnityEngine;

/// <summary>
/// Each frame, turns the canvas to face away from the main camera, keeping world-space UI readable.
/// </summary>
public class RotateCanvas : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// LookRotation is given camera-to-object, so the forward axis points away from the camera
		// and the canvas front faces it.
		transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position, Vector3.up);
	}
}
