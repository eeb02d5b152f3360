using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Experience bar: fills in proportion to the experience of the level and, when it has a text,
/// shows "exp/max".
/// </summary>
public class ExperienceSlider : MonoBehaviour {

	public Image fill;
	public Text text;

	public void UpdateExperience (int exp, int maxExp) {
		// A level with no maximum shows an empty bar.
		fill.fillAmount = maxExp > 0 ? Mathf.Clamp01((float)exp / maxExp) : 0f;
		if (text != null) {
			text.text = exp + "/" + maxExp;
		}
	}
}
