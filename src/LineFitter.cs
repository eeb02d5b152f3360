/*
 * Sizes a UI Text so that a set number of lines fill its rect, and reveals text one character at a
 * time with the line breaks fixed in advance. FlowingText starts the reveal, FinishFlowing shows
 * the rest at once, and the optional callback runs once the text is complete.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LineFitter : AdvancedBehaviour {
	private Text _elem;
	[SerializeField]
	private int _lines = 4;
	private bool finishFlowing = false;

	public int lines{
		get{
			return _lines;
		}
		set{
			_lines = value;
			ChangeFont();
		}
	}

	private Text elem{
		get{
			if(_elem == null){
				_elem = GetComponent<Text>();
			}
			return _elem;
		}
	}

	[ContextMenu("ChangeFont")]
	private void ChangeFont(){
		RectTransform rTrans = transform as RectTransform;
		// Scales the font's native size by how many lines at 1.1 line spacing fit; e.g. font size
		// 32, line height 40, rect height 400 and 4 lines give floor(32 × 400 / 176) = 72.
		elem.fontSize = Mathf.FloorToInt(elem.font.fontSize * (rTrans.rect.height / (lines * (elem.font.lineHeight * 1.1f))));
	}

	private void OnRectTransformDimensionsChange(){
		ChangeFont();
	}

	private void Reset() {
		ChangeFont();
	}

	public void FlowingText(string text, System.Action callback = null){
		StartCoroutine(FlowingTextCo(text, 0.05f, callback));
	}

	public void FinishFlowing(){
		finishFlowing = true;
	}

	IEnumerator FlowingTextCo(string text, float delay, System.Action callback = null){
		yield return new AquireDriveThroughSemaphore();
		// Empty or null text clears the label and ends without calling callback.
		if(string.IsNullOrEmpty(text)){
			elem.text = string.Empty;
			yield break;
		} else {
			elem.text = text;
			elem.SetAllDirty();
			StringBuilder sb = new StringBuilder();
			Color savedColor = elem.color;
			// The full text is laid out invisibly for one frame so that cachedTextGenerator holds
			// its wrapped lines.
			elem.color = new Color(0f,0f,0f,0f);
			yield return null;
			elem.color = savedColor;
			List<UILineInfo> lines = new List<UILineInfo>();
			elem.cachedTextGenerator.GetLines(lines);
			bool first = true;
			if(lines.Count < 2) {
				sb.Append(text);
			} else {
				int lastVal = 0;
				// Rebuilds the text with an explicit break at each wrap. "Hello world" wrapped
				// after "Hello " becomes "Hello " plus a newline plus "world", so letters do not
				// jump lines while appearing.
				for(int i = 1; i < lines.Count; i++){
					// A line that ends in the text's own line break needs no other.
					if(first){
						first = false;
					} else if(sb[sb.Length - 1] != '\n') {
						sb.Append("\n");
					}
					sb.Append(text.Substring(lines[i-1].startCharIdx, lines[i].startCharIdx - lines[i-1].startCharIdx));
					lastVal = lines[i].startCharIdx;
				}
				if(sb[sb.Length - 1] != '\n') {
					sb.Append("\n");
				}
				sb.Append(text.Substring(lastVal, text.Length - lastVal));
			}
			// Cleared here so that an earlier FinishFlowing call does not cut this reveal short.
			finishFlowing = false;
			int current = 0;
			float time = 0f;
			elem.text = string.Empty;
			string brokenTxt = sb.ToString();
			while(current < brokenTxt.Length){
				elem.text += brokenTxt[current];
				// Each character waits at least one frame and about delay seconds; leftover time
				// is dropped.
				while(time < delay){
					time += Time.deltaTime;
					yield return null;
				}
				time = 0f;
				current++;
				if(finishFlowing){
					elem.text = brokenTxt;
					current = brokenTxt.Length;
				}
			}
		}
		if(callback != null){
			callback();
		}
	}
}
