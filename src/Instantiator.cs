/*
 * Waits until the network service reports login, then instantiates every prefab in prefabs as a
 * child of this object.
 */
using UnityEngine;

public class Instantiator : MonoBehaviour {

    public GameObject[] prefabs;

	// Use this for initialization
	void Start ()
    {
        Com.SelteTro.Loaded8s.Toolbox.network.WaitForLogin(() =>
        {
            foreach(GameObject pref in prefabs)
            {
                Instantiate(pref, transform,false);
            }
        });
	}
}
