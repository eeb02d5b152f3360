using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small coroutines that run a callback later: once a flag drops, after some seconds or after
/// some frames. The caller starts them with StartCoroutine.
/// </summary>
public static class VCo {

	public delegate bool GetFlagState();

	/// <summary>
	/// Waits a frame at a time while the flag reads true, then runs the callback.
	/// </summary>
	public static IEnumerator WaitForFlag(GetFlagState flag, Action callback){
		while(flag()){
			yield return null;
		}
		callback();
	}

	public static IEnumerator WaitFor(float seconds, Action callback){
		yield return new WaitForSeconds(seconds);
		callback();
	}

	public static IEnumerator WaitForFrames(int frames, Action callback){
		for(int i = 0; i < frames; i++){
			yield return null;
		}
		callback();
	}
}
