/*
 * Fades a BlurOptimized effect between no blur and full blur over a given time, either per
 * instance or for every instance at once. BlurAll and UnblurAll only set static state, and each
 * instance's Update starts a fade when that state differs from the one it last acted on. Each fade
 * first yields a drive-through semaphore request, so a newer fade on the same component ends the
 * running one, and the callback of the ended fade never runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(BlurOptimized))]
public class BlurFader : AdvancedBehaviour {
	static bool blurState;
	static float blurTime = -1f;
	public float baseTime = 1.5f;

	static List<BlurFader> activeFaders = new List<BlurFader>();
	BlurOptimized _blurObj;

	public static void BlurAll(float time = -1f){
		blurState = true;
		blurTime = time;
	}
	public static void UnblurAll(float time = -1f){
		blurState = false;
		blurTime = time;
	}
	
	BlurOptimized blurObj{
		get{
			if(_blurObj == null){
				_blurObj = GetComponent<BlurOptimized>();
			}
			return _blurObj;
		}
	}
	
	void Reset(){
		SmoothBlur(0f);
		blurObj.enabled = false;
	}

	/// <summary>
	/// Starts false, so an instance that starts while the shared state is unblurred does nothing
	/// until BlurAll is called.
	/// </summary>
	bool knownBlurState;
	void Start(){
		activeFaders.Add(this);
	}

	void OnDestroy(){
		activeFaders.Remove(this);
	}

	void Update(){
		if(knownBlurState != blurState){
			if(blurState){
				if(blurTime < 0f){
					Blur();
				}else{
					Blur(blurTime);
				}
			}else{
				if(blurTime < 0f){
					Unblur();
				}else{
					Unblur(blurTime);
				}
			}
			knownBlurState = blurState;
		}
	}

	public void Blur(float time, Action callback = null){
		StartCoroutine(ChangeBlurStateCo(true, time, callback));
	}
	public void Blur(Action callback){
		Blur (baseTime, callback);
	}
	[ContextMenu("Blur")]public void Blur () {
		Blur (baseTime);
	}
	
	public void Unblur (float time, Action callback = null){
		StartCoroutine(ChangeBlurStateCo(false, time, callback));
	}
	public void Unblur (Action callback){
		Unblur (baseTime, callback);
	}
	[ContextMenu("Unblur")]public void Unblur () {
		Unblur (baseTime);
	}
	
	IEnumerator ChangeBlurStateCo(bool state, float time, Action callback){
		yield return new AquireDriveThroughSemaphore();
		float t = state ? 0f : 1f;
		// With time 1.5, t moves about 0.67 per second, so a blur reaches 1 after roughly 1.5
		// seconds of frames.
		float tStep = (state ? 1f : -1f)/time;
		blurObj.enabled = true;
		blurObj.forceRenderEveryFrame = true;
		while(state ? t < 1f : t > 0f){
			yield return null;
			t += tStep * Time.deltaTime;
			SmoothBlur(t);
		}
		if(state){
			SmoothBlur(1f);
		}else{
			SmoothBlur(0f);
		}
		if(!state){
			blurObj.enabled = false;
		}
		blurObj.forceRenderEveryFrame = false;
		if(callback != null){
			callback();
		}
	}
	
	void SmoothBlur (float t){
		// Iterations go 1, 2, 3 as t passes 0, 0.5 and 1, and blurSize is divided so that
		// iterations times size is 14t; at t 1 that is 3 iterations of about 4.67.
		blurObj.blurIterations = Mathf.FloorToInt(1f + t*2f);
		blurObj.blurSize = t*14f/blurObj.blurIterations;
	}
}
