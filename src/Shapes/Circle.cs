/*
 * Plain data holder for a circle's center and radius, both freely settable with no checks.
 */
using UnityEngine;

namespace Shapes{
	public class Circle {
		private Vector3 _center;
		private float _radius;
		
		public Circle(Vector3 c, float r){
			_center = c;
			_radius = r;
		}
		
		public Vector3 center{
			get{
				return _center;
			}
			set{
				_center = value;
			}
		}
		
		public float radius{
			get{
				return _radius;
			}
			set{
				_radius = value;
			}
		}
	}
}
