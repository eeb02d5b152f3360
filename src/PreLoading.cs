/*
 * Caps the frame rate at 24 with vSync off, then loads scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreLoading : MonoBehaviour {
	void Start () {
		Application.targetFrameRate = 24;
		QualitySettings.vSyncCount = 0;
		SceneManager.LoadScene(1);
	}
}
