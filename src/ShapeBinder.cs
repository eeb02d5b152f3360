/*
 * Keeps subject inside a polygon each LateUpdate, snapping it to the nearest edge point when it
 * leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using Shapes;

public class ShapeBinder : MonoBehaviour {
	[Tooltip("Subjec that contains the value to be bound")]
	public Transform subject;

	[SerializeField, HideInInspector]
	private Shapes.Polyline polygon;
	[SerializeField, HideInInspector]
	private bool edit;

	private void Reset(){
		// Default shape: a triangle through (0,0,0), (0,0,1) and (1,0,0).
		polygon = new Polyline();
		polygon.Add(new Line(Vector3.zero, Vector3.forward));
		polygon.Add(new Line(Vector3.forward, Vector3.right));
		polygon.Add(new Line(Vector3.right, Vector3.zero));
	}

	private void LateUpdate(){
		if(subject != null) {
			subject.position = polygon.ProjectToPlane(subject.position);
			if(!polygon.OnLine(subject.position)){
				List<Vector3> intersections = polygon.Intersect(new Line(subject.position, new Vector3(2000000000f, subject.position.y, 2000000000f)), 0f);
				// Even-odd rule: an even count of crossings on a far-reaching line means the point
				// is outside.
				if(intersections.Count % 2 == 0){
					subject.position = polygon.ProjectToNearest(subject.position);
				}
			}
		}
	}
}
