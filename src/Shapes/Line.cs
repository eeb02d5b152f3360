using UnityEngine;

namespace Shapes {
	/// <summary>
	/// A directed segment from point1 to point2. The order matters for dir, ndir, Continuation and
	/// the Ray conversion, and Reverse swaps the two points in place.
	/// </summary>
	[System.Serializable]
	public class Line {

		public Vector3 point1;
		public Vector3 point2;

		public Line (Vector3 p1, Vector3 p2) {
			this.point1 = p1;
			this.point2 = p2;
		}

		public Vector3 dir {
			get {
				return point2 - point1;
			}
		}

		public Vector3 ndir {
			get {
				return (point2 - point1).normalized;
			}
		}

		public float length {
			get {
				return (point2 - point1).magnitude;
			}
		}

		public Vector3 center {
			get {
				return Vector3.Lerp(point1, point2, 0.5f);
			}
		}
	
		/// <summary>
		/// Matches in either direction, with each endpoint within 0.01 units of its partner.
		/// </summary>
		public bool Similar (Line other) {
			if (VMath.Approximatly(point1, other.point1, 0.01f) && VMath.Approximatly(point2, other.point2, 0.01f)) {
				return true;
			}
			if (VMath.Approximatly(point1, other.point2, 0.01f) && VMath.Approximatly(point2, other.point1, 0.01f)) {
				return true;
			}
			return false;
		}

		public void Reverse () {
			Vector3 temp = point1;
			point1 = point2;
			point2 = temp;
		}

		/// <summary>
		/// Determines if this line and the other line have a point in common and what there orientation is /||
		/// </summary>
		/// <returns>0 = not continuation, 1 = this line then other line //, -1 = this line then other line \\</returns>
		/// <param name='other'>Other.</param>
		public int Continuation (Line other, float distanceAllowence = 0.01f) {
			//check if point2 of this line is equal to point1 or point2 of the other line
			if (VMath.Approximatly(point2, other.point1, distanceAllowence)) {
				//this line continues from the point of the other line and the lines do not cross //
				return 1;
			}
			if (VMath.Approximatly(point2, other.point2, distanceAllowence)) {
				//this line continues from the point of the other line and the lines do cross each other \\
				return -1;
			}
			// Only point2 of this line is tested, so lines that touch just at this line's point1
			// also give 0.
			return 0;
		}

		public Vector3 NearestPoint (Vector3 p) {
			//http://softsurfer.com/Archive/algorithm_0102/algorithm_0102.htm

			//Calculate the point by taking the dir of the ray from point1 to p
			//scale that value down to const dist and add this to point1
			Vector3 w = p - point1;
			Vector3 v = (point2 - point1).normalized;
			float vLen = Vector3.Distance(point1, point2);
			// v is unit length, so c1 is the distance along the segment to the foot of p. E.g.
			// point1 (0,0,0), point2 (4,0,0) and p (1,3,0) give c1 = 1 and return (1,0,0). If both
			// points coincide, v is zero and point1 is returned.
			float c1 = Vector3.Dot(v, w);
			//if intersection point is before start point of the line segment
			if ( c1 <= 0 ) {
				return point1;
			}
			//if intersection point is after end point of the line segment
			else if (c1 >= vLen) {
				return point2;
			}
			Vector3 b = v * c1;
			return point1 + b;
		}

		public bool Intersect (Line other, out Vector3 intersectionPoint, float distanceAllowence = 0) {
			return VMath.LineSegLineSegIntersection(out intersectionPoint, point1, point2, other.point1, other.point2, distanceAllowence);
		}

		public bool OnLine (Vector3 point, float distanceAllowence = 0) {
			Vector3 n = VMath.ProjectPointOnLineSegment(point1, point2, point);
			return (n - point).magnitude <= distanceAllowence;
		}

		public Vector3 ProjectOnLine(Vector3 point) {
			return VMath.ProjectPointOnLineSegment(point1, point2, point);
		}

		public Vector3 Lerp(float t) {
			return Vector3.Lerp(point1, point2, t);
		}

		/* D = t(B - A) + A
		 * 
		 * D : point in the lerp between A and B based on t
		 * t : modifies A and B by dist and multiplies them with the times to get the result
		 * A : start point
		 * B : end point
		 * */

		public static implicit operator Ray (Line l) {
			// Unity's Ray normalizes its direction, so the segment length is lost and the ray runs
			// on past point2.
			return new Ray(l.point1, l.point2-l.point1);
		}

		public override string ToString () {
			return "(p1:"+point1+", p2:"+point2+")";
		}
	}

}
