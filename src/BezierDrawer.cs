/*
 * Holds a debug flag and a serialized list of Bezier curves; Unity's Reset seeds the list with one
 * default curve.
 */
using System.Collections.Generic;
using UnityEngine;

public class BezierDrawer : MonoBehaviour {
	public bool debug;
	public List<Bezier> curves;
	float t;

	private void Reset(){
		curves = new List<Bezier>();
		curves.Add(new Bezier(Vector3.zero, Vector3.forward, Vector3.right, Vector3.right));
	}
}
