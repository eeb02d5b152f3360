/*
 * A serializable cubic Bezier curve from start through two control points to end, where t = 0
 * gives start and t = 1 gives end. GetPoint and Split evaluate the curve itself, while Normal and
 * GetDebugDirections build a frame from Tangent, then CalcR, then CalcNormal, each step needing
 * the one before.
 */
using System;
using UnityEngine;

[Serializable]
public class Bezier {
	[SerializeField]
	private Vector3 _start, _control1, _control2, _end;

	private Vector3 derStart, derControl, derEnd;

	public Bezier(Vector3 s, Vector3 c1, Vector3 c2, Vector3 e){
		_start = s;
		_control1 = c1;
		_control2 = c2;
		_end = e;
	}

	/// <summary>
	/// Used by Split, which fills in the points through the properties.
	/// </summary>
	private Bezier(){

	}

	public Vector3 start{
		get{
			return _start;
		}
		set{
			_start = value;
		}
	}

	public Vector3 control1{
		get{
			return _control1;
		}
		set{
			_control1 = value;
		}
	}

	public Vector3 control2{
		get{
			return _control2;
		}
		set{
			_control2 = value;
		}
	}

	public Vector3 end{
		get{
			return _end;
		}
		set{
			_end = value;
		}
	}

	private void RecalcDeriviativeStart(){
		derStart = 3 * (control1 - start);
	}

	private void RecalcDeriviativeControl(){
		derControl = 3 * (control2 - control1);
	}

	private void RecalcDeriviativeEnd(){
		derEnd = 3 * (end - control2); 
	}

	/// <summary>
	/// Bernstein weights (1-t)³, 3(1-t)²t, 3(1-t)t² and t³; at t = 0.5 they are 1/8, 3/8, 3/8 and
	/// 1/8. t is not clamped.
	/// </summary>
	private Vector3 Cubic(Vector3 s, Vector3 c1, Vector3 c2, Vector3 e, float t){
		float tt = t*t;
		float ttt = tt*t;
		float u = 1-t;
		float uu = u*u;
		float uuu = uu*u;
		return s*uuu+3*c1*uu*t+3*c2*u*tt+e*ttt;
	}

	private Vector3 Quadratic(Vector3 s, Vector3 c, Vector3 e, float t){
		float tt = t*t;
		float u = 1-t;
		float uu = u*u;
		return s*uu+2*c*u*t+e*tt;
	}

	/// <summary>
	/// The second derivative of a cubic is linear in t, hence the lerp between its values at 0 and
	/// 1. The result is the unit cross product (tangent + second derivative) × tangent, which is
	/// perpendicular to the tangent and zero on a straight stretch.
	/// </summary>
	private Vector3 CalcR(float t, Vector3 tangent){
		Vector3 secondDerivative = Vector3.Lerp(6 * control2 - 12 * control1 + 6 * start, 6 * end - 12 * control2 + 6 *control1, t);
		Vector3 sum = tangent + secondDerivative;
		return new Vector3((sum.y * tangent.z) - (sum.z * tangent.y), (sum.z * tangent.x) - (sum.x * tangent.z), (sum.x * tangent.y) - (sum.y * tangent.x)).normalized;
	}

	/// <summary>
	/// Rotates tan a quarter turn about the unit axis r; since r is perpendicular to tan, this
	/// equals r × tan.
	/// </summary>
	private Vector3 CalcNormal(float t, Vector3 tan, Vector3 r){
	    return new Vector3(tan.x*r.x*r.x+tan.y*(r.x*r.y-r.z)+tan.z*(r.x*r.z+r.y), tan.x*(r.x*r.y+r.z)+tan.y*(r.y*r.y)+tan.z*(r.y*r.z-r.x), tan.x*(r.x*r.z-r.y)+tan.y*(r.y*r.z+r.x)+tan.z*(r.z*r.z)).normalized;
	}

	public Vector3 GetPoint(float t){
		return Cubic(start, control1, control2, end, t);
	}

	/// <summary>
	/// De Casteljau split: the first curve covers 0..t and the second t..1, joined at GetPoint(t).
	/// At t = 0.5 the first curve's control1 is the midpoint of start and control1.
	/// </summary>
	public Bezier[] Split(float t){
		float tt = t*t, u = 1-t, uu = u * u;
		Bezier[] beziers = new Bezier[]{new Bezier(), new Bezier()};
		beziers[0].start = start;
		beziers[0].control1 = t*control1+u*start;
		beziers[0].control2 = (tt * control2) + 2 * t * u * control1 + uu * start;
		beziers[0].end = GetPoint(t);
		beziers[1].start = beziers[0].end;
		beziers[1].control1 = (tt * end) + 2 * t * u* control2 + uu * control1;
		beziers[1].control2 = t * end + u * control2;
		beziers[1].end = end;
		return beziers;
	}

	/// <summary>
	/// The derivative is the quadratic Bezier of these three scaled differences.
	/// </summary>
	public Vector3 Tangent(float t){
		return Quadratic(3*(control1-start), 3*(control2-control1), 3*(end-control2), t).normalized;
	}

	public Vector3 Normal(float t){
		Vector3 tan = Tangent(t);
		Vector3 r = CalcR(t, tan);
		return CalcNormal(t, tan, r);
	}

	/// <summary>
	/// Reuses buffer only when it has three or more slots, so callers must use the returned array.
	/// </summary>
	public Vector3[] GetDebugDirections (float t, Vector3[] buffer){
		Vector3 tan = Tangent(t);
		Vector3 r = CalcR(t, tan);
		Vector3 normal = CalcNormal(t, tan, r);
		if(buffer == null || buffer.Length < 3){
			buffer = new Vector3[3];
		}
		buffer[0] = tan;
		buffer[1] = normal;
		buffer[2] = r;
		return buffer;
	}
	
}
