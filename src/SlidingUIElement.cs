/*
 * Slides its RectTransform between a resting anchored position, origPos, and points just off its
 * parent given by CalculateOffparentPoint. With hideOnStart set, Start jumps it off the parent
 * toward hideDirection and, if slideIn is set, animates it back. In the editor, Update keeps a
 * hidden element parked off the parent. ComeIn and GetOut turn the base show and hide into slides,
 * and each slide runs its callback after the animation coroutine through Then.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class SlidingUIElement : SmartUIElement {

	public float snapSpeed = 5;

	#region PROPERTIES ////

	private RectTransform _rTrans;
	/// <summary>
	/// Caches the cast on first use, and the cast yields null when the transform is not a
	/// RectTransform.
	/// </summary>
	private RectTransform rTrans {
		get {
			if (_rTrans == null) {
				_rTrans = transform as RectTransform;
			}
			return _rTrans;
		}
	}

	#endregion

	//If the element is hidden in the start method
	public bool hideOnStart;
	//If the object is hidden at the start, where should it hide
	public RectTransformExtensions.Direction hideDirection;
	//If the object is hidden at the start, whether it should slide in after it's positioned
	public bool slideIn;
	public Vector2 origPos; 
	RectTransformExtensions.Direction currentPosition;

	void Start () {

		if (hideOnStart) {
			(transform as RectTransform).anchoredPosition = rTrans.CalculateOffparentPoint(origPos, hideDirection);

			if (slideIn) {
				StartCoroutine(rTrans.AnimatePosition(origPos, snapSpeed));
			}
		}
	}

	void Update () {
		// Only update if changed
		if (rTrans.hasChanged) {
			// Clearing the flag means the check fires again only after the next change, and the
			// inequality test below stops the move it makes from repeating every frame.
			rTrans.hasChanged = false;

			// Only refresh on Editor
			if (Application.isPlaying == false && hideOnStart) {
				Vector2 offsetPos = rTrans.CalculateOffparentPoint(origPos, hideDirection);
				if (rTrans.anchoredPosition != offsetPos) {
					rTrans.anchoredPosition = rTrans.CalculateOffparentPoint(origPos, hideDirection);
				}
			}
		}
	}

	public override void ComeIn (Action callback = null) {
		SlideIn(callback);
	}

	public override void GetOut (Action callback = null) {
		SlideOut(callback);
	}

	void SetPosition () {
		// Stores the current anchored position as the target that SlideIn returns to.
		origPos = (transform as RectTransform).anchoredPosition;
	}

	/// UTILITIES
	[ContextMenu("SlideIn")]
	public void SlideIn (Action callback = null) {
		StartCoroutine(rTrans.AnimatePosition(origPos, snapSpeed, null)).Then(callback);
	}

	[ContextMenu("SlideOut")]
	public void SlideOut (Action callback = null) {
		StartCoroutine(rTrans.AnimatePosition(rTrans.CalculateOffparentPoint(origPos, hideDirection), snapSpeed)).Then(callback);
	}

	public void SlideRight (Action callback = null) {
		StartCoroutine(rTrans.AnimatePosition(rTrans.CalculateOffparentPoint(origPos, RectTransformExtensions.Direction.RIGHT), snapSpeed)).Then(callback);
	}

	public void SlideLeft (Action callback = null) {
		StartCoroutine(rTrans.AnimatePosition(rTrans.CalculateOffparentPoint(origPos, RectTransformExtensions.Direction.LEFT), snapSpeed)).Then(callback);
	}

	public void SlideTop (Action callback = null) {
		StartCoroutine(rTrans.AnimatePosition(rTrans.CalculateOffparentPoint(origPos, RectTransformExtensions.Direction.TOP), snapSpeed)).Then(callback);
	}

	public void SlideBottom (Action callback = null) {
		StartCoroutine(rTrans.AnimatePosition(rTrans.CalculateOffparentPoint(origPos, RectTransformExtensions.Direction.BOTTOM), snapSpeed)).Then(callback);
	}
}
