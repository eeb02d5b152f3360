/*
 * Scales the camera's orthographic size by screen height over width on start.
 */
using UnityEngine;

public class FOVSwitcher : MonoBehaviour {

	public float baseValue;

	private void Start()
	{
		var mainCamera = GetComponent<Camera> ();
		mainCamera.orthographicSize = (float)Screen.height / (float)Screen.width*baseValue;
	}
}
