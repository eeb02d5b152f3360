using UnityEngine;
using System.Collections.Generic;

namespace Shapes {

	/// <summary>
	/// Four corners are flattened onto one plane. Width, height, center and normal are cached by
	/// RecalculateValues and change only through it.
	/// </summary>
	[System.Serializable]
	public class Rectangle  {

		#region PRIVATE FIELDS ////

		[SerializeField]
		private Vector3 _p1;
		[SerializeField]
		private Vector3 _p2;
		[SerializeField]
		private Vector3 _p3;
		[SerializeField]
		private Vector3 _p4;
		[SerializeField]
		private float _width;
		[SerializeField]
		private float _height;
		[SerializeField]
		private Vector3 _center;
		[SerializeField]
		private Vector3 _normal;

		[SerializeField]
		// Used to get a point that isnt within the plane or x and y direction
		//but is there is no vectors added to the origional points for e.g: p2, center = p2 + (p1-p2).normal  + (p3-p2).normalized
		private Vector3 nPoint;

		#endregion
		#region CONSTRUCTORS ////

		public Rectangle (Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4) {
			this._p1 = p1;
			this._p2 = p2;
			this._p3 = p3;
			this._p4 = p4;
			RecalculateValues();
		}

		#endregion
		#region PROPERTIES ////

		public Vector3 p1 {
			get {
				return _p1;
			}
		}
		public Vector3 p2 {
			get {
				return _p2;
			}
		}
		public Vector3 p3 {
			get {
				return _p3;
			}
		}
		public Vector3 p4 {
			get {
				return _p4;
			}
		}
		public float width {
			get {
				return _width;
			}
		}
		public float height {
			get {
				return _height;
			}
		}
		public Vector3 center {
			get {
				return _center;
			}
		}
		public Vector3 normal {
			get {
				return _normal;
			}
		}
			
		#endregion
		#region METHODES ////

		/// <summary>
		/// Recalculates the values.
		/// </summary>
		private void RecalculateValues () {
			//Points p2(0,0), p3(1,1), p2(0,2), p1(-1,1)
			//Points p2(-1,1), p3(0,2), p2(1,1), p1(0,0) The same square placed differently
			//n = (1,0), m = (-.5,0.5) with normalization (n+m)/2
			nPoint = _p2 + (_p3-_p2)/2;

			// The normal comes from the corners as given, and the corners are then projected onto
			// the plane with that normal through nPoint, the midpoint of p2 and p3.
			Vector3 n1 = VMath.NormalFromTriangle(p1, p2, p3);
			Vector3 n2 = VMath.NormalFromTriangle(p2, p3, p4);
			//If the vectors point in opposite directions, so substract
			if (Vector3.Dot(n1, n2) < 0) {
				// Triangles p1-p2-p3 and p2-p3-p4 can wind opposite ways, and flipping n2 makes
				// the two normals add instead of cancel.
				_normal = (n1 - n2).normalized;
			} else {
				_normal = (n1 + n2).normalized;
			}

			//project to plane
			_p1 = NormalizeToPlane(_p1);
			_p2 = NormalizeToPlane(_p2);
			_p3 = NormalizeToPlane(_p3);
			_p4 = NormalizeToPlane(_p4);

			// The mean length of the two opposite sides.
			_width = ((p1 - p2) + (p3 - p4)).magnitude / 2;
			_height = ((p1 - p3) + (p2 - p4)).magnitude / 2;
			Vector3 c;
			// Intersects line p1-p4 with line p2-p3. The returned bool is ignored.
			VMath.LineLineIntersection(out c, p1, p4, p2, p3);
			_center = c;
		}

		private void Reset (IList<Vector3> points) {
			if (points.Count >= 4) {
				this._p1 = points[0];
				this._p2 = points[1];
				this._p3 = points[2];
				this._p4 = points[3];

				RecalculateValues();
			}
		}

		Vector3 NormalizeToPlane (Vector3 v) {
			//					Normal?|point||extra	  |vector
			return VMath.ProjectPointOnPlane(_normal, nPoint, v);
		}

		#endregion
	}

}
