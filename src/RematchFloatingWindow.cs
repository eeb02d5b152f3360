using UnityEngine;

/// <summary>
/// Empty behaviour with no logic yet.
/// </summary>
public class RematchFloatingWindow : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
