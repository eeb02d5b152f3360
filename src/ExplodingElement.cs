/*
 * Over baseTime seconds, scales the object from 1 up to 1 plus factor and, once progress passes
 * fadeStart, fades the CanvasGroup to zero.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CanvasGroup))]
public class ExplodingElement : MonoBehaviour {
	CanvasGroup group;
	[Range(0f, 1f)] public float fadeStart = 0.4f;
	public float factor = 1f;
	public float baseTime = 1f;

	void Start(){
		group = GetComponent<CanvasGroup>();
	}

	IEnumerator ExplodeCo(float time){
		float current = 0f;
		while(current < 1f){
			yield return null;
			current +=  Time.deltaTime/time;
			transform.localScale = Vector3.one + Vector3.one * current * factor;
			if(current > fadeStart){
				// With fadeStart 0.4 and progress 0.7, alpha is 1 - 0.3/0.6 = 0.5.
				group.alpha = 1f - (current - fadeStart)/(1f - fadeStart);
			}
		}
		transform.localScale = Vector3.one + Vector3.one *  factor;
		group.alpha = 0f;
	}

	[ContextMenu("Explode")]
	public void Explode(){
		StartCoroutine(ExplodeCo(baseTime));
	}
}
