/*
 * Turns a UI element about one axis to show its front or back, and notifies listeners when the
 * flip state changes. The rotation setter wraps the angle into -180..180, sets flipped when it
 * leaves the ±90 band and clears it on return, then folds the angle so the transform shows at most
 * ±90. Coroutines animate rotation toward 0 or 180.
 */
using UnityEngine;
using System.Collections;
using System;

public class FlippingUIElement : MonoBehaviour {

	public System.Action<bool> onFlipStateChanged;

	public enum Axis
	{
		X,
		Y,
		Z

	}
	private bool _flipped;
	public bool flipped{ get{ return _flipped;}}
	public Axis flipAxis;
	public float flipSpeed = 600;
	private float _rotation = 0;
	public float rotation
	{
		get{ return _rotation;}
		set
		{
			// Example: 270 % 360 is 270, and subtracting 360 gives -90.
			_rotation = value%360;

			if (_rotation > 180)
			{
				_rotation-=360;
			}
			else if (_rotation < -180)
			{
				_rotation+=360;
			}	
			var trans = transform.rotation.eulerAngles;
			if (_flipped)
			{
				if (_rotation < 90&& _rotation > -90)
				{
					_flipped = false;
					Debug.Log("setting flip to "+_flipped);
					if (onFlipStateChanged!=null) 
					{
						onFlipStateChanged(_flipped);
					}else{
						Debug.Log("NULL");
					}
				}
			}
			else if (_rotation > 90 || _rotation <-90)
			{
				_flipped = true;
				Debug.Log("setting flip to "+_flipped);
				if (onFlipStateChanged!=null) 
				{
					onFlipStateChanged(_flipped);
				}else{
					Debug.Log("NULL");
				}
			}


			switch (flipAxis)
			{
			case Axis.X:
				// Folding keeps the visible tilt within -90..90, so a rotation of 150 is shown as
				// -30.
				trans.x = _rotation > 90 ? _rotation - 180: _rotation < -90 ? _rotation + 180:_rotation;
				break;
			case Axis.Y:
				trans.y =  _rotation > 90 ? _rotation - 180: _rotation < -90 ? _rotation + 180:_rotation;
				break;
			case Axis.Z:
				trans.z =  _rotation > 90 ? _rotation - 180: _rotation < -90 ? _rotation + 180:_rotation;
				break;
			}
			transform.rotation = Quaternion.Euler(trans);


		}
		
	}

	public void ReturnToCenter()
	{
		StartCoroutine (AnimateRotation (_flipped? 180: 0));
	}

	public void ChangeRevealAndAnimate(bool revealed)
	{
		StartCoroutine (AnimateRotation (revealed? 0: 180));
	}

	private IEnumerator AnimateRotation(float degrees)
	{
		yield return new AquireDriveThroughSemaphore ();

		float time = 1;
		float speed = 600;
		degrees = degrees % 360;
		// The short way round is taken: going from -170 to 180 gives a difference of 350, which
		// becomes -10.
		float dir = degrees - rotation;
		if (Mathf.Abs (dir) > 180) {
			if (dir < 0) {
				dir += 360;
			} else {
				dir -= 360;
			}
		}
		// At 600 degrees per second a 180-degree turn lasts 0.3 s, and the final assignment
		// removes any overshoot from the last frame.
		time = Mathf.Abs (dir) / speed;
		speed *= Mathf.Sign (dir);


		while (time > 0) {
			yield return null;
			time -= Time.deltaTime;
			rotation += speed * Time.deltaTime;
		}
		rotation = degrees;
	}

}
