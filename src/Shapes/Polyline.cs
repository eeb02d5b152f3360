using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Shapes {

	/// <summary>
	/// An ordered list of Line objects. Add(Vector3), Remove, Split and the indexer treat it as
	/// closed, with the last line's point2 meeting the first line's point1. The list constructor
	/// and Join do not enforce this.
	/// </summary>
	[System.Serializable]
	public class Polyline {

		[SerializeField]
		protected List<Line> lines;

		public float width;
		
		#region Constructors //

		public Polyline () {
			this.lines = new List<Line>();
		}
		public Polyline (List<Line> ls) {
			// The list is kept, not copied, so later edits show through to the caller's list.
			this.lines = ls;
		}
		public Polyline (IList<Vector3> points, int startIndex = 0, int count = -1) {
			this.lines = new List<Line>();
			
			// count becomes an exclusive end index, clamped to points.Count, and a negative count
			// means "to the end". E.g. 10 points, startIndex 2 and count 5 give end 7 and four
			// lines, 2-3 to 5-6. No closing line is added.
			count = (count >= 0) ? ((startIndex + count <= points.Count) ? startIndex + count : points.Count) : points.Count;
			
			for (int i = startIndex; i < count-1; i++) {
				Add(new Line(points[i], points[i+1]));
			}
		}

		#endregion
		#region Properties //

		public int count {
			get {
				return lines.Count;
			}
		}

		public float length {
			get {
				float total = 0;
				foreach (Line l in lines) {
					total += l.length;
				}
				return total;
			}
		}

		#endregion
		#region Methodes //

		public virtual void Add (Line l) {
			lines.Add(l);
		}

		public virtual void Add (Vector3 p1, Vector3 p2) {
			lines.Add(new Line(p1, p2));
		}

		/// <summary>
		/// Adds the next point to the poly line.
		/// </summary>
		/// <param name="p">Point</param>
		public void Add (Vector3 p) {
			// Needs at least one line. The last line is bent to end at p, and a new closing line
			// runs from p back to the first point.
			lines[lines.Count-1].point2 = p;
			lines.Add(new Line(p, lines[0].point1));
		}

		/// <summary>
		/// Removes the line a given index
		/// a-----1-----b-----2-----c
		/// removes 2 and expands 1 to c
		/// </summary>
		/// <param name="index">Index.</param>
		public void Remove (int index) {
			if (index < 0 || index >= lines.Count) {
				Debug.LogError("Splitting polygon on an invalid index");
				return;
			}
			Line previous;
			if (index == 0) {
				// Index 0 wraps to the last line, so the removed line's end still joins the ring.
				previous = lines[lines.Count-1];
			} else {
				previous = lines[index-1];
			}
			Line cur = lines[index];
			previous.point2 = cur.point2;
			lines.RemoveAt(index);
		}

		/// <summary>
		/// Splits a line into two.
		/// </summary>
		/// <param name="index">Index of the line that needs to be split.</param>
		public void Split (int index) {
			if (index < 0 || index >= lines.Count) {
				Debug.LogError("Splitting polygon on an invalid index");
				return;
			}
			// E.g. (0,0,0)-(2,0,0) becomes (0,0,0)-(1,0,0) plus a new line from (1,0,0) to the
			// start of the following line. For the last index it wraps to the first line.
			Vector3 splittingPoint = lines[index].center;

			lines[index].point2 = splittingPoint;
			Vector3 nextP;
			if (index == lines.Count-1) {
				nextP = lines[0].point1;
			} else {
				nextP = lines[index+1].point1;
			}
			lines.Insert(index+1, new Line(splittingPoint, nextP));
		}
	
		/// <summary>
		/// Removes lines that aren't connected to the poly, and returns 
		/// those lines as a poly, warning you, might consist of multiple lines!
		/// </summary>
		public Polyline Chain () {
			// Needs at least one line. Keeps the first line and the lines that follow on from its
			// end, reversing them in place where they run backwards. Lines meeting only its start
			// are not picked up. Returns null when nothing is left over.
			List<Line> final = new List<Line>();
			final.Add(lines[0]);
			lines.RemoveAt(0);

			bool foundContinuation = true;
			while (foundContinuation) {
				foundContinuation = false;
				Line current = final[final.Count-1];
				// Every hit restarts the scan from the new end, so n lines cost up to n²
				// Continuation calls.
				for (int i = 0; i < lines.Count; i++) {
					int conti = current.Continuation(lines[i]);
					if (conti == 1) {
						final.Add(lines[i]);
						lines.RemoveAt(i);
						foundContinuation = true;
						break;
					}
					if (conti == -1) {
						lines[i].Reverse();
						final.Add(lines[i]);
						lines.RemoveAt(i);
						foundContinuation = true;
						break;
					}
				}
			}
			
			Polyline leftOvers = null;
			if (lines.Count > 0) {
				leftOvers = new Polyline(lines);
			}
			lines = final;
			return leftOvers;
		}

		public void Reverse () {
			lines.Reverse();
		}

		public void Join (Polyline other) {
			// Appends the other polyline's Line objects themselves, so both polylines then share
			// them.
			lines.AddRange(other.lines);
		}
		
		public List<Vector3> Intersect (Line line, float distanceAllowence = 0) {
			List<Vector3> intersectionPoints = new List<Vector3>();
			Vector3 point;
			foreach (Line l in lines) {
				if (line.Intersect(l, out point, distanceAllowence)) {
					intersectionPoints.Add(point);
				}
			}
			
			return intersectionPoints;
		}

		public bool OnLine (Vector3 point) {
			foreach (Line line in lines) {
				if (line.OnLine(point, 0.1f)) {
					return true;
				}
			}
			return false;
		}
	
		public Vector3 ProjectToNearest (Vector3 point) {
			// Starts larger than any expected distance. An empty polyline returns Vector3.zero.
			float dist = 2e+09f;
			Vector3 closest = Vector3.zero;
			foreach (Line line in lines) {
				Vector3 newPoint =  line.ProjectOnLine(point);
				float disToNew = (newPoint - point).magnitude;
				if (disToNew < dist) {
					dist = disToNew;
					closest = newPoint;
				}
			}
			return closest;
		}

		/// <summary>
		/// Intersect the specified other Polyline
		/// </summary>
		/// <param name="other">Other Polyline.</param>
		public List<Vector3> Intersect (Polyline other, float distanceAllowence = 0f) {
			List<Vector3> intersectionPoints = new List<Vector3>();
			
			for (int i = 0; i < lines.Count; i++) {
				Line l1 = lines[i];
				for (int j = 0; j < other.lines.Count; j++) {
					Vector3 point;
					if (l1.Intersect(other.lines[j], out point, distanceAllowence)) {
						intersectionPoints.Add(point);
					}
				}
			}
			
			return intersectionPoints;
		}

		public List<Vector3> GetSelfIntersections (float distanceAllowence = 0f) {
			List<Vector3> intersectionPoints = new List<Vector3>();
			
			//works like eating your own tail, every line (1) checks every other line except 1 (2) and the last one (3), until we reach the 3rd to last one
			for (int i = 0; i < lines.Count-2; i++) {
				Line l1 = lines[i];
				for (int j = i+2; j < lines.Count-1; j++) {
					Vector3 point;
					if (l1.Intersect(lines[j], out point, distanceAllowence)) {
						intersectionPoints.Add(point);
					}
				}

				// The first and last lines meet at the closing corner. A hit there is dropped only
				// when it matches both the last line's end and the first line's start.
				if (i == 0) {
					Line l2 = lines[lines.Count-1];
					Vector3 point;
					if (l1.Intersect(l2, out point, distanceAllowence)) {
						bool awayFromEnd = !VMath.Approximatly(point, l2.point2, distanceAllowence);
						bool awayFromStart = !VMath.Approximatly(point, l1.point1, distanceAllowence);
						Debug.Log(this);
						Debug.Log("line: " + l1 + ", endLine: " + l2 + ", intersection: " + point + ", da: " + distanceAllowence + ", " + awayFromEnd + " "+ awayFromStart);
						if (awayFromEnd || awayFromStart) {
							intersectionPoints.Add(point);
						}
					}
				}
				else {
					Vector3 point;
					if (l1.Intersect(lines[lines.Count-1], out point, distanceAllowence)) {
						intersectionPoints.Add(point);
					}
				}
			}
			
			return intersectionPoints;
		}
	
		public int IsContinuation (Polyline other, float distanceAllowence = 1f) {
			
			// Head is the first line's point1 and foot is the last line's point2. Checks run in
			// order and the first match wins. The default allowance of 1 unit is far looser than
			// Line's 0.01. Both polylines must be non-empty.
			Line header = lines[0];
			Line footer = lines[lines.Count-1];
			
			Line otherHeader = other.lines[0];
			Line otherFooter = other.lines[other.lines.Count-1];
			
			//Check if this shape and the other shape have the same extremes, simpler than checking the entire shape, so we check it first
			//When checked we check if the head meets the other head
			if (VMath.Approximatly(header.point1, otherHeader.point1, distanceAllowence)) {
				//this head matches the other head
				return 0;
			}
			//When cucked we check if the head meets the other foot
			if (VMath.Approximatly(header.point1, otherFooter.point2, distanceAllowence)) {
				//this head matches the other foot
				return 1;
			}
			//When cucked we check if the foot meets the other head
			if (VMath.Approximatly(footer.point2, otherHeader.point1, distanceAllowence)) {
				//this foot matches the other head
				return 2;
			}
			//When cucked we check if the foot meets the other foot
			if (VMath.Approximatly(footer.point2, otherFooter.point2, distanceAllowence)) {
				//this foot matches the other foot
				return 3;
			}
			
			//none of the shapes touch
			return -1;
		}
	
		/* http://stackoverflow.com/questions/1400213/3d-least-squares-plane AGGRESSIVE- EXPENSIVE
		 * 		
		 * ||p2-p0||*||p1-p0||*cos(theta) = (p2-p0)*(p1-p0) = DotProduct(p2-p0, p1-p0) if we need to normalize it we can just divide by the product of the lengths.
		 * 
		 * Assuming that your points are p0,p1,p2,... 
		 * Find vectors p1-p0, p2-p0,... 
		 * Take the cross product of each two adjacent vectors 
		 * take the sums of the x,y, and z coordinates of those cross products 
		 * The resultant sum vector is a reasonable normal. 
		 * 
		 * SIMPLE
		 * 
		 * If your plane is defined by three of its points: A, B, and C, here is the way to find its normal vector: 
		 * 
		 * Find vectors CA and CB 
		 * 
		 * Find their cross product. The CATxCB will be the normal N(x,y,z) 
		 *
		 * */
		
		public Vector3 ProjectToPlane (Vector3 point) {
			if (lines.Count == 0) {
				return Vector3.zero;
			}
			if (lines.Count > 1) {
				Line l1 = lines[0];
				Line l2 = lines[1];
			
				//The normal to the plane is the cross product of the vectors generated by any two sides of a triangle.
				//From source: http://geomalgorithms.com/a04-_planes.html
				//This function finds the point on a plane closest to another point.
				Vector3 dir = Vector3.Cross(l1.ndir, l2.ndir).normalized;
				// The plane passes through the first line's start, with its normal taken from the
				// first two line directions. If those are parallel, the cross product is zero,
				// normalized stays zero and the point comes back unchanged.
				float sb;
				//Dot(this.normal, point) - Dot(this.normal, this.pointInPlane);
				sb = -Vector3.Dot(dir, point - l1.point1);
				
				// sb is minus the signed distance to the plane. E.g. normal (0,0,1), first point
				// at the origin and point (1,2,5) give sb = -5 and a result of (1,2,0).
				return point + dir*sb;
				
			} else {
				return lines[0].ProjectOnLine(point);
			}
		}

		#endregion
		#region Indexer //

		public Vector3 this[int i] {
			get {
				return lines[i].point1;
			}
			// Moving vertex i updates both the line starting there and the one ending there (the
			// last line when i is 0), which keeps the ring connected.
			set {
				lines[i].point1 = value;
				if (i == 0) {
					lines[lines.Count-1].point2 = value;
				} else {
					lines[i-1].point2 = value;
				}
			}
			
		}
		
		#endregion

		#region OVERRIDES //

		public override string ToString () {

			StringBuilder sb = new StringBuilder();

			bool first = true;
			foreach (Line l in lines) {
				if (first) {
					first = false;
					sb.Append(l);
				}
				else {
					sb.Append("->"); sb.Append(l);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Writes every line's start, then the last line's end, so 3 lines need a 4-slot buffer and
		/// return 4. The buffer is never resized.
		/// </summary>
		public int ToArray (ref Vector3[] buffer) {
			int i;
			for (i = 0; i < lines.Count && i < buffer.Length; i++) {
				
				buffer[i] = lines[i].point1;
			}


			if (i < buffer.Length && (i-1) >= 0) {
				buffer[i] = lines[i-1].point2;
				i++;
			}

			return i;
		}

		/// <summary>
		/// Copies Line references up to the buffer length and returns how many were copied.
		/// </summary>
		public int ToArray (ref Line[] buffer) {
			int i;
			for (i = 0; i < lines.Count && i < buffer.Length; i++) {
				buffer[i] = lines[i];
			}
			
			return i;
		}

		#endregion
	}
}
