/*
 * Moves, scales and hit-tests UI rectangles. Both animation coroutines first yield an
 * AquireDriveThroughSemaphore keyed by the element's instance ID, then ease toward a target each
 * frame and snap to it once close. The screen-point helpers map a screen position into
 * canvas-local space through the canvas's world camera.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public static class RectTransformExtensions 
{
	public class Semaphore
	{
		public bool kill;
		public bool running;
	}

	private static Dictionary<RectTransform, Semaphore> semaphores;
	public static IEnumerator AnimatePosition(this RectTransform self, Vector2 pos, float snapSpeed, Action callback = null)
	{
		yield return new AquireDriveThroughSemaphore (self.GetInstanceID ());
		yield return null;
		while (Vector3.Distance (self.anchoredPosition, pos) > 1f) 
		{
			// The fraction grows with frame time and is clamped to 1, so a long frame jumps
			// straight to pos. The loop stops within 1 unit, then snaps.
			float t = Mathf.Clamp01 (snapSpeed*Time.deltaTime);
			self.anchoredPosition = Vector3.Lerp (self.anchoredPosition, pos, t);
			yield return null;
		}
		self.anchoredPosition = pos;
		if (callback != null) callback ();

	}

	public enum Direction
	{
		TOP,
		RIGHT,
		BOTTOM,
		LEFT,
		NONE
	}

	public static Vector2 CalculateOffparentPoint (this RectTransform self, Vector2 relativePos, Direction direction )
	{
		RectTransform parent = self.parent as RectTransform;
		Rect rect = self.rect;

		switch (direction) 
		{
		case Direction.TOP:
			// The point is 2000 units out along the chosen side and keeps relativePos's other
			// coordinate. NONE returns relativePos unchanged.
			return new Vector3 (relativePos.x, 2000f);
		case Direction.BOTTOM:
			return new Vector3 (relativePos.x, -2000);
		case Direction.RIGHT:
			return new Vector3 (2000, relativePos.y);
		case Direction.LEFT:
			return new Vector3 (-2000, relativePos.y);
		default:
			return relativePos;
		}
	}

	public static IEnumerator AnimateScale(this RectTransform self, Vector3 scale, float tValue = 0.1f)
	{
		yield return new AquireDriveThroughSemaphore (self.GetInstanceID ());

		while (Vector3.Distance (self.localScale, scale) > 0.01f) {
			yield return null;
			// A fixed fraction is applied each frame, so the speed depends on frame rate. With
			// 0.1, a tenth of the gap closes per frame.
			self.localScale = Vector3.Lerp (self.localScale, scale, tValue);
		}
		self.localScale = scale;
	}

	public static bool ContainsScreenPoint(this RectTransform self, Canvas myCanvas, Vector2 screenPoint)
	{
		var currentrect = self.rect;
		// The rect is shifted by the element's local position before it is compared with the
		// canvas-local point below.
		currentrect.y += self.localPosition.y;
		currentrect.x += self.localPosition.x;

		Vector3 worldPoint = myCanvas.worldCamera.ScreenToWorldPoint (new Vector3 (screenPoint.x, screenPoint.y, myCanvas.planeDistance));
		worldPoint = myCanvas.transform.InverseTransformPoint (worldPoint);
	
		return currentrect.Contains(worldPoint);
	}


	public static Vector2 NormalizedScreenPoint(this RectTransform self, Canvas myCanvas, Vector2 screenPoint)
	{

		Vector3 worldPoint = myCanvas.worldCamera.ScreenToWorldPoint (new Vector3 (screenPoint.x, screenPoint.y, myCanvas.planeDistance));
		return myCanvas.transform.InverseTransformPoint (worldPoint);

	}
}
