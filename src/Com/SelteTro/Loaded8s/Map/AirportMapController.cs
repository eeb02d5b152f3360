/*
 * Map screen for flights out of the current city. SetPoints labels each destination button with
 * the city's names, the flight cost, the unlock level and the build flag. BuyTicket sends the
 * purchase with the chosen ticket class and passes the reply to TicketBuyReturned. After a ticket
 * is bought, the plane flies from the current city's button to the chosen one, then the map slides
 * out and the scene moves to the city.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.Map {
public class AirportMapController : MapController {

	public PlaneAnimator plane;

	protected override void Start ()
	{
		base.Start ();
		title = "Flight";
	}
	public override void SetPoints ()
	{
		base.SetPoints ();
		foreach (City id in city.Flights.Keys) {
			MapPointButton point = GetDestinationPointButton (id);
			CityModel destination = GetCity (id);
			point.SetDetails (destination.Name, destination.ShortName, city.Flights[id].Cost, destination.UnlockedLevel, destination.OnBuild);
		}
	}
	public override void BoughtTicket (MapPointButton mapPoint)
	{
		base.BoughtTicket (mapPoint);

		MixpanelAnalytics.Flight (TicketClass);
		plane.Fly (GetDestinationPointButton (city.Id).transform.position, mapPoint.transform.position, () => {
			map.SlideOut(null);
			Toolbox.scene.GoToLocation(Location.City);
		});
	}

	protected override void BuyTicket (MapPointButton mapPoint)
	{
		base.BuyTicket (mapPoint);
		GameController.Instance.networkController.BuyTicket (mapPoint.id, ticketClass, 0, (resp) => {
			TicketBuyReturned(resp, mapPoint);
		});
	}
}
}
