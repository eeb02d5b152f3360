using UnityEngine;

namespace Com.SelteTro.Loaded8s.Tournament
{
	/// <summary>
	/// Marks the object that holds the tournament; TournamentController requires it beside itself
	/// and keeps the tournament's data on its own.
	/// </summary>
	public class TournamentModel : MonoBehaviour
	{
	}
}
