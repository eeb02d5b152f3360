/*
 * Holds three corners and the three edges built from them in order (p1 to p2, p2 to p3, p3 to p1).
 * It picks out the shortest edge and tests whether two triangles share at least two corners within
 * 0.01.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shapes {

	[System.Serializable]
	public class Triangle {

		/*
			(p1)\
				| \
				|  \
		e3--->  |  e1 -->
				|   \
				|    \
				|    (p2)
				|    /
		p3	(p3)  e2 -->
		*/

		public Vector3 point1;
		public Vector3 point2;
		public Vector3 point3;
		public Line edge1;
		public Line edge2;
		public Line edge3;

		public Triangle (Vector3 p1, Vector3 p2, Vector3 p3) {
			this.point1 = p1;
			this.point2 = p2;
			this.point3 = p3;

			edge1 = new Line(p1, p2);
			edge2 = new Line(p2, p3);
			edge3 = new Line(p3, p1);
		}

		public int shortest {
			get {
				// Returns 0, 1 or 2 for edge1, edge2 or edge3, and the later edge wins ties, so
				// lengths 3, 3, 5 give 1.
				return edge1.length < edge2.length ? (edge1.length < edge3.length ? 0 : 2)  : (edge2.length < edge3.length ? 1 : 2);	
			}
		}

		public bool Adjacent (Triangle other) {
			List<Vector3> myPoints = new List<Vector3>();
			myPoints.Add(point1);
			myPoints.Add(point2);
			myPoints.Add(point3);

			List<Vector3> otherPoints = new List<Vector3>();
			otherPoints.Add(other.point1);
			otherPoints.Add(other.point2);
			otherPoints.Add(other.point3);

			int sharedPoints = 0;
			for (int i = 0; i < myPoints.Count; i++) {
				for (int j = 0; j < otherPoints.Count; j++) {
					if (VMath.Approximatly(myPoints[i], otherPoints[j], 0.01f)) {
						// A matched corner is removed from both lists so it is never counted
						// twice, and i-- keeps i on the corner that slid into the removed slot.
						myPoints.RemoveAt(i);
						otherPoints.RemoveAt(j);
						i--;
						sharedPoints++;
						break;
					}
				}
			}

			if (sharedPoints > 1) {
				return true;
			}
			return false;
		}

		public Line this[int i] {
			get {
				return (i == 0 ? edge1 : (i == 1 ? edge2 : edge3));
			}
		}

		#region OVERRIDES ////

		public override string ToString () {
			return "p1:" + point1 + ", p2:" + point2 + ", p3:" + point3;
		}

		#endregion
	}
}
