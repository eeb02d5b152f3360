using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Vector helpers for the shapes and movers: point comparison, projections, line and segment
/// intersections in 3D, and a short text form of large numbers.
/// </summary>
public static class VMath {

	/// <summary>
	/// Slack for float rounding of the inputs when two lines are tested for a common point.
	/// </summary>
	const double Epsilon = 1e-4;

	/// <summary>
	/// True when the two points are no further apart than distance.
	/// </summary>
	public static bool Approximatly(this Vector3 a, Vector3 b, float distance){
		return (a - b).sqrMagnitude <= distance * distance;
	}

	/// <summary>
	/// Large numbers with a suffix and at most one decimal: 12500 gives "12.5K", 3000000 gives "3M".
	/// </summary>
	public static string ShortenFloat(float value){
		string[] suffixes = {"", "K", "M", "B", "T"};
		int i = 0;
		// Compared after rounding, so 999999 gives "1M" and not "1000K".
		while(Math.Abs(Math.Round(value, 1)) >= 1000 && i < suffixes.Length - 1){
			value /= 1000f;
			i++;
		}
		return value.ToString("0.#", CultureInfo.InvariantCulture) + suffixes[i];
	}

	/// <summary>
	/// Component-wise product.
	/// </summary>
	public static Vector2 mul(this Vector2 a, Vector2 b){
		return new Vector2(a.x * b.x, a.y * b.y);
	}

	/// <summary>
	/// Equality that also holds between two missing objects (null or destroyed).
	/// </summary>
	public static bool MissingObjectEquals(this UnityEngine.Object a, UnityEngine.Object b){
		if(a == null || b == null){
			return a == null && b == null;
		}
		return a.GetInstanceID() == b.GetInstanceID();
	}

	/// <summary>
	/// The point of the segment from lineStart to lineEnd nearest to point.
	/// </summary>
	public static Vector3 ProjectPointOnLineSegment(Vector3 lineStart, Vector3 lineEnd, Vector3 point){
		Vector3 dir = lineEnd - lineStart;
		float lengthSqr = dir.sqrMagnitude;
		if(lengthSqr == 0f){
			return lineStart;
		}
		float t = Vector3.Dot(point - lineStart, dir) / lengthSqr;
		t = Math.Max(0f, Math.Min(1f, t));
		return lineStart + dir * t;
	}

	/// <summary>
	/// The point of the plane (through planePoint, with planeNormal) nearest to point. A zero
	/// normal leaves the point as it is.
	/// </summary>
	public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point){
		Vector3 n = planeNormal.normalized;
		return point - n * Vector3.Dot(n, point - planePoint);
	}

	/// <summary>
	/// Unit normal of the triangle a, b, c (counter-clockwise seen from the normal's side).
	/// </summary>
	public static Vector3 NormalFromTriangle(Vector3 a, Vector3 b, Vector3 c){
		return Vector3.Cross(b - a, c - a).normalized;
	}

	/// <summary>
	/// Intersection of the line through p1 and p2 with the line through q1 and q2. Skew lines give
	/// the midpoint of their nearest points and false; parallel lines give zero and false.
	/// </summary>
	public static bool LineLineIntersection(out Vector3 intersection, Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2){
		double s, t;
		if(!NearestParameters(p1, p2, q1, q2, false, out s, out t)){
			intersection = Vector3.zero;
			return false;
		}
		return Meet(p1, p2, q1, q2, s, t, 0f, out intersection);
	}

	/// <summary>
	/// Whether the segment p1-p2 and the segment q1-q2 come within distanceAllowence of each
	/// other; intersection is the midpoint of their nearest points.
	/// </summary>
	public static bool LineSegLineSegIntersection(out Vector3 intersection, Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2, float distanceAllowence = 0f){
		double s, t;
		NearestParameters(p1, p2, q1, q2, true, out s, out t);
		return Meet(p1, p2, q1, q2, s, t, distanceAllowence, out intersection);
	}

	static bool Meet(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2, double s, double t, float allowence, out Vector3 intersection){
		double[] a = At(p1, p2, s);
		double[] b = At(q1, q2, t);
		double dx = a[0] - b[0], dy = a[1] - b[1], dz = a[2] - b[2];
		intersection = new Vector3((float)((a[0] + b[0]) / 2), (float)((a[1] + b[1]) / 2), (float)((a[2] + b[2]) / 2));
		return Math.Sqrt(dx * dx + dy * dy + dz * dz) <= allowence + Epsilon;
	}

	static double[] At(Vector3 start, Vector3 end, double t){
		return new double[] {
			start.x + (end.x - (double)start.x) * t,
			start.y + (end.y - (double)start.y) * t,
			start.z + (end.z - (double)start.z) * t
		};
	}

	static double Dot(double[] a, double[] b){
		return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
	}

	static double Clamp01(double v){
		return v < 0 ? 0 : (v > 1 ? 1 : v);
	}

	/// <summary>
	/// Parameters s (on p1-p2) and t (on q1-q2) of the nearest points of the two lines, or of the
	/// two segments when clamp is set. Without clamp, false for parallel or degenerate lines.
	/// </summary>
	static bool NearestParameters(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2, bool clamp, out double s, out double t){
		double[] d1 = {(double)p2.x - p1.x, (double)p2.y - p1.y, (double)p2.z - p1.z};
		double[] d2 = {(double)q2.x - q1.x, (double)q2.y - q1.y, (double)q2.z - q1.z};
		double[] r = {(double)p1.x - q1.x, (double)p1.y - q1.y, (double)p1.z - q1.z};
		double a = Dot(d1, d1), e = Dot(d2, d2), b = Dot(d1, d2), c = Dot(d1, r), f = Dot(d2, r);
		double denom = a * e - b * b;
		s = 0;
		t = 0;
		if(!clamp){
			if(denom <= 1e-12 * a * e || a == 0 || e == 0){
				return false;
			}
			s = (b * f - c * e) / denom;
			t = (a * f - b * c) / denom;
			return true;
		}
		if(a == 0 && e == 0){
			return true;
		}
		if(a == 0){
			t = Clamp01(f / e);
			return true;
		}
		if(e == 0){
			s = Clamp01(-c / a);
			return true;
		}
		// Parallel segments start from s = 0; t and then s are fixed up below.
		s = denom > 1e-12 * a * e ? Clamp01((b * f - c * e) / denom) : 0;
		t = (b * s + f) / e;
		if(t < 0){
			t = 0;
			s = Clamp01(-c / a);
		} else if(t > 1){
			t = 1;
			s = Clamp01((b - c) / a);
		}
		return true;
	}
}
