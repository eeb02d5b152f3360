/*
 * Saves the tripod's moveEnabled, snapSpeed and movementType, then turns input off and sets its
 * own snapSpeed with SEMIFLAT. It polls each frame until the tripod reports inVicinity, then
 * restores the saved values.
 */
using UnityEngine;
using System.Collections;

public class TripodDampener : MonoBehaviour {
	public Tripod tripod;
	public float snapSpeed = 0.2f;
	float prevSnapSpeed;
	bool prevMovementEnabled;
	Tripod.MovementType prevType;

	// Use this for initialization
	void Start () {
		if (tripod != null) {
			prevMovementEnabled = tripod.moveEnabled;
			tripod.moveEnabled = false;
			prevSnapSpeed = tripod.snapSpeed;
			tripod.snapSpeed = snapSpeed;
			prevType = tripod.movementType;
			tripod.movementType = Tripod.MovementType.SEMIFLAT;
			StartCoroutine (WaitForVicinity());
		}
	}
	
	IEnumerator WaitForVicinity () {
		// If inVicinity is already true, the values are restored within Start.
		while (!tripod.inVicinity) {
			yield return null;
		}
		tripod.snapSpeed = prevSnapSpeed;
		tripod.moveEnabled = prevMovementEnabled;
		tripod.movementType = prevType;
	}
}
