using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Map {
/// <summary>
/// A travel map around the player's current city (from the init data). Subclasses fill in the
/// destinations and buy the ticket; a click on a destination checks that it is open and paid
/// for, asks for confirmation and buys it. Once bought, the player's city becomes the
/// destination, so the next city scene loaded is the new one.
/// </summary>
public class MapController : MonoBehaviour {

	public SlidingUIElement map;
	public Text titleText;
	/// <summary>
	/// Index into ticketClassNames; sent with the ticket purchase.
	/// </summary>
	public int ticketClass;
	public string[] ticketClassNames = { "Economy", "Business", "First" };

	protected CityModel city;
	protected List<MapPointButton> points = new List<MapPointButton>();
	/// <summary>
	/// Set from a confirmed purchase until it fails, so no second ticket is bought meanwhile.
	/// </summary>
	bool buying;

	protected string title {
		get { return titleText != null ? titleText.text : null; }
		set {
			if (titleText != null) {
				titleText.text = value;
			}
		}
	}

	public string TicketClass {
		get {
			if (ticketClass >= 0 && ticketClass < ticketClassNames.Length) {
				return ticketClassNames[ticketClass];
			}
			return ticketClass.ToString();
		}
	}

	protected virtual void Start () {
		points = new List<MapPointButton>(GetComponentsInChildren<MapPointButton>(true));
		city = GetCity(Toolbox.game.playerData.currentCity);
		if (city == null) {
			Debug.LogError("MapController.Start(): No init data for city " + Toolbox.game.playerData.currentCity, gameObject);
			return;
		}
		SetPoints();
	}

	/// <summary>
	/// Hides every point but the current city's; subclasses show the destinations with
	/// SetDetails.
	/// </summary>
	public virtual void SetPoints () {
		foreach (MapPointButton p in points) {
			p.onClicked = PointClicked;
			p.gameObject.SetActive(p.id == city.Id);
		}
	}

	/// <summary>
	/// Null when the map has no point for the city.
	/// </summary>
	public MapPointButton GetDestinationPointButton (City id) {
		foreach (MapPointButton p in points) {
			if (p.id == id) {
				return p;
			}
		}
		return null;
	}

	/// <summary>
	/// Null when the init data has no such city.
	/// </summary>
	public CityModel GetCity (City id) {
		if (Toolbox.game.initData == null || Toolbox.game.initData.cities == null) {
			return null;
		}
		foreach (CityModel c in Toolbox.game.initData.cities) {
			if (c.Id == id) {
				return c;
			}
		}
		return null;
	}

	void PointClicked (MapPointButton mapPoint) {
		if (buying || mapPoint.id == city.Id) {
			return;
		}

		PlayerData data = Toolbox.game.playerData;
		if (mapPoint.onBuild) {
			Toolbox.message.OK("coming-soon");
		} else if (data.level < mapPoint.unlockedLevel) {
			Toolbox.message.OK("city-locked");
		} else if (data.myYonies < mapPoint.cost) {
			Toolbox.message.OK("out-of-yonis");
		} else {
			Toolbox.message.YesNo("buy-ticket", () => {
				BuyTicket(mapPoint);
			});
		}
	}

	protected virtual void BuyTicket (MapPointButton mapPoint) {
		buying = true;
	}

	/// <summary>
	/// The purchase's answer: on success the ticket is used, otherwise the player is told and
	/// may choose again.
	/// </summary>
	protected void TicketBuyReturned (NetworkResponse response, MapPointButton mapPoint) {
		if (response.error == ErrorType.ALL_FINE) {
			BoughtTicket(mapPoint);
		} else {
			buying = false;
			// The server refuses with code 3 for too few yonies and 4 for too low a level.
			string refusal = response.errorCode == 3 ? "out-of-yonis" : response.errorCode == 4 ? "city-locked" : "purchase-failed";
			Toolbox.message.OK(response.error == ErrorType.RESULT ? refusal : "failed-connect");
		}
	}

	/// <summary>
	/// Moves the player to the destination city, here and on the server.
	/// </summary>
	public virtual void BoughtTicket (MapPointButton mapPoint) {
		Toolbox.game.playerData.currentCity = mapPoint.id;
		GameController.Instance.networkController.UpdateCity(mapPoint.id.ToString(), (response) => {
			if (response.error != ErrorType.ALL_FINE) {
				Debug.LogError("MapController.BoughtTicket(): Failed to update the city: " + response.error + ": " + response.errorMsg);
			}
		});
	}
}
}
