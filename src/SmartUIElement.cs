/*
 * A base UI element whose ComeIn and GetOut just activate or deactivate the GameObject and call
 * back at once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SmartUIElement : AdvancedBehaviour {

	public virtual void ComeIn (Action callback = null) {
		gameObject.SetActive(true);
		if (callback != null) {
			callback();
		}
	}

	public virtual void GetOut (Action callback = null) {
		gameObject.SetActive(false);
		if (callback != null) {
			callback();
		}
	}

	public void Transition (SmartUIElement to, Action midCallback, Action endCallback = null) {
		// Runs midCallback between hiding this element and showing to, and logs any exception it
		// throws so to.ComeIn still runs.
		GetOut(delegate {
			if (midCallback != null) {
				try {
					midCallback();
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
			to.ComeIn(endCallback);
		});
	}

	public void Transition (SmartUIElement to, Action callback = null) {
		Transition(to, null, callback);
	}
}
