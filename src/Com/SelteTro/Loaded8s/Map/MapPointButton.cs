using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s.Map {
/// <summary>
/// A city on a travel map. MapController fills its details and handles its clicks.
/// </summary>
public class MapPointButton : MonoBehaviour, IPointerClickHandler {

	public City id;
	public Text nameText;
	public Text shortNameText;
	public Text costText;
	/// <summary>
	/// Shown while the city cannot be travelled to: still being built, or above the player's level.
	/// </summary>
	public GameObject lockedMark;

	public Action<MapPointButton> onClicked;

	public int cost { get; private set; }
	public int unlockedLevel { get; private set; }
	public bool onBuild { get; private set; }

	public void SetDetails (string cityName, string shortName, int cost, int unlockedLevel, bool onBuild) {
		this.cost = cost;
		this.unlockedLevel = unlockedLevel;
		this.onBuild = onBuild;

		if (nameText != null) {
			nameText.text = cityName;
		}
		if (shortNameText != null) {
			shortNameText.text = shortName;
		}
		if (costText != null) {
			costText.text = cost.ToString();
		}
		if (lockedMark != null) {
			lockedMark.SetActive(onBuild || Toolbox.game.playerData.level < unlockedLevel);
		}
		gameObject.SetActive(true);
	}

	public void OnPointerClick (PointerEventData eventData) {
		if (onClicked != null) {
			onClicked(this);
		}
	}
}
}
