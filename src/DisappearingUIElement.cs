/*
 * Fades a CanvasGroup's alpha in and out and can blink it along a curve. Appear and Disappear go
 * through ChangeState, which activates the object when needed and keeps one pending request;
 * Update turns that request into a ChangeAlpha coroutine on the next frame and passes its callback
 * to Then. Both coroutines wait for Start, stop through Missing once the element is destroyed, and
 * share keepBlinking, which a fade clears to end a blink loop.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class DisappearingUIElement : SmartUIElement {
	CanvasGroup _group;
	public CanvasGroup group{
		get{
			if(_group == null){
				_group = GetComponent<CanvasGroup>();
			}
			return _group;
		}
	}
	
	bool initialized;
	void Start(){
		initialized = true;
		// The input settings the CanvasGroup has at start are restored at the start of every fade;
		// a group that starts invisible gets input turned off.
		blocksRaycasts = group.blocksRaycasts;
		interactable = group.interactable;
		if(group.alpha == 0f) {
			group.interactable = false;
			group.blocksRaycasts = false;
		}
	}

	public bool fadeOnStart = false;
	bool blocksRaycasts;
	bool interactable;
	public float baseValue = 0.5f;
	public float blinkInterval = 1f;
	public AnimationCurve blinkCurve;
	public bool blink = false;
	float blinkTime = 0f;

	/// <summary>
	/// Runs on every enable, so fadeOnStart resets the element to invisible and fades it in each
	/// time, not only the first.
	/// </summary>
	void OnEnable(){
		if(fadeOnStart){
			group.alpha = 0f;
			Appear();
		}
		if(blink){
			StartCoroutine(BlinkCo());
		}
	}
	bool keepBlinking;
	void OnDisable(){
		keepBlinking = false;
	}

	public class PendingData{
		public float alpha;
		public float time;
		public Action callback;
		public PendingData(float a, float t, Action c){
			alpha = a;
			time = t;
			callback = c;
		}
	}
	PendingData currentlyPending = null;
	void Update(){
		if(currentlyPending != null){
			float time = currentlyPending.time;
			if(time < 0f){
				time = baseValue;
			}
			StartCoroutine(ChangeAlpha(currentlyPending.alpha, time)).Then(currentlyPending.callback);
			currentlyPending = null;
		}
	}

	public override void ComeIn (Action callback = null){
		Appear (callback);
	}

	public override void GetOut (Action callback = null){
		Disappear (callback);
	}
	
	public void Disappear (float time, Action callback = null){
		ChangeState (0f, time, callback);
	}
	public void Disappear(Action callback = null){
		ChangeState (0f, baseValue, callback);
	}
	[ContextMenu("Disappear")]public void Disappear(){
		ChangeState (0f, baseValue, null);
	}
	
	public void Appear (float time, Action callback = null){
		ChangeState (1f, time, callback);
	}
	public void Appear (Action callback = null){
		ChangeState (1f, baseValue, callback);
	}
	[ContextMenu("Appear")]public void Appear(){
		ChangeState (1f, baseValue, null);
	}

	public void Block(){
		group.interactable = false;
	}
	public void UnBlock(){
		group.interactable = true;
	}

	void ChangeState (float alpha, float time, Action callback){
		// Fading out an object that is not active in the hierarchy finishes at once with the
		// callback and no fade.
		if(alpha == 0f && !gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
			if (callback != null) {
				callback ();
			}
		} else {
			if (!gameObject.activeSelf) {
				// A request that is replaced before Update picks it up still gets its callback,
				// run now.
				if (currentlyPending != null) {
					if (currentlyPending.callback != null) {
						currentlyPending.callback ();
					}
				}
				currentlyPending = new PendingData (alpha, time, callback);
				gameObject.SetActive (true);
			} else {
				if (currentlyPending != null) {
					if (currentlyPending.callback != null) {
						currentlyPending.callback ();
					}
				}
				currentlyPending = new PendingData (alpha, time, callback);
			}
		}
	}

	public void Blink(){
		blink = true;
		Appear (()=>{
			StartCoroutine(BlinkCo());
		});
	}
	public void StopBlinking(){
		blink = false;
	}

	IEnumerator BlinkCo(){
		while(!initialized){
			yield return null;
		}
		// The semaphore is keyed by the iterator type, so a second BlinkCo started while one holds
		// it ends; Blink and the end of ChangeAlpha can both start one.
		yield return new AquireFirewallSemaphore();//ChangeAlpha does not like to collide with the blink function (it clips into the semaphore)
		keepBlinking = true;
		while(keepBlinking && blink){
			yield return null;
			if(Missing ()){
				yield break;
			}
			blinkTime += Time.deltaTime/blinkInterval;
			blinkTime %= 1f;
			group.alpha = blinkCurve.Evaluate(blinkTime);
		}
	}

	IEnumerator ChangeAlpha (float alpha, float time){
		while(!initialized){
			yield return null;
		}
		if(Missing ()){
			yield break;
		}
		yield return new AquireDriveThroughSemaphore();
		group.interactable = interactable;
		group.blocksRaycasts = blocksRaycasts;
		float origAlpha = Mathf.Clamp01(alpha);
		keepBlinking = false;//Although a semaphore should catch this, just to make sure
		if(blink){
			// While blinking, a fade in targets the curve's current value instead of 1, for
			// example 0.3, so BlinkCo resumes without a jump; a fade out stays at 0.
			alpha *=  origAlpha * blinkCurve.Evaluate(blinkTime);
		}
		// With time 0.5, alpha moves 2 per second; the last step can overshoot and is set exactly
		// after the loop.
		float delta = 1f/time;
		if(alpha > group.alpha) {
			while(alpha > group.alpha) {
				group.alpha += delta * Time.deltaTime;
				yield return null;
				if(Missing ()){
					yield break;
				}
			}
		} else {
			while(alpha < group.alpha) {
				group.alpha -= delta * Time.deltaTime;
				yield return null;
				if(Missing ()){
					yield break;
				}
			}
		}
		group.alpha = alpha;
		if(origAlpha == 0f) {
			group.gameObject.SetActive(false);
			group.blocksRaycasts = false;
			group.interactable = false;
		} else {
			if(blink){
				StartCoroutine(BlinkCo());
			}
		}
	}
	bool Missing ()	{
		bool missing = false;
		try{
			// Reading gameObject on a destroyed component throws MissingReferenceException in
			// Unity, so both the null check and the catch mean the element is gone.
			if (gameObject == null) {
				missing = true;
			}
		}catch(MissingReferenceException){
			missing = true;
		}
		return missing;
	}
}
