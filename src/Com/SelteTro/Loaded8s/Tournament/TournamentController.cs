using UnityEngine;
using System.Collections.Generic;
using Serialization;

namespace Com.SelteTro.Loaded8s.Tournament
{
	[RequireComponent(typeof(TournamentModel))]
	public class TournamentController : MonoBehaviour, ITournamentController 
	{
		[SerializeField]
		private TournamentData tournamentData;

		public float interval = 600;

		private float lastCheck;

		private float nextCheck;

		private bool dataArrived;

        // Use this for initialization
        void Awake()
        {
            if (Toolbox.tournament == null)
                Toolbox.tournament = this;
            else
                return;
        }
        
		void Start () 
		{
			UpdateTournamentData();
			nextCheck = Time.time + interval;
		}
		
		// Update is called once per frame
		void Update () 
		{
			if(Time.time > nextCheck)
			{
				UpdateTournamentData();
				nextCheck = Time.time + interval;
			}
		}

		/// <summary>
		/// Updates tournament data.
		/// </summary>
		public void UpdateTournamentData(System.Action callback = null)
		{
			// Cleared before the request, so getters that check for null report no data until the
			// response arrives.
			tournamentData = null;
			dataArrived = false;
			// The callback runs on both success and error, so callers waiting on it are always
			// released.
			Toolbox.network.GetTournament(
				(res)=>
				{
					Debug.Log(Serializer.Serialize(res));
					switch(res.error)
					{
						default:
							Debug.Log("Error occured during GetTournament: "+res.errorMsg);
							break;
						
						case ErrorType.ALL_FINE:
							tournamentData = new TournamentData(res);
							// Stored so GetTime can subtract the seconds elapsed since this
							// response from the countdown.
							lastCheck = Time.time;
							dataArrived = true;
							break;
					}

					if(callback != null)
					{
						callback();
					}
				}
			);
		}

		public int GetTeamIdAtBracket(int bracketId, int phase)
		{
			// No team while no data has arrived.
			if(tournamentData == null)
			{
				return -1;
			}
			return RecursiveGetTeamId(bracketId, phase, phase);
		}

		/// <summary>
		/// Walks down the bracket from a slot toward phase 0, taking the larger team id of the two
		/// feeder slots at each step; -1 means no team.
		/// </summary>
		private int RecursiveGetTeamId(int bracketId, int phase, int orignalPhase)
		{
			//base case out of range
			if(bracketId == 17 || bracketId == 1)
			{
				return -1;
			}

			int teamId = -1;

			//check to see if it is in activeTeams on phase 0
			if(phase <= 0)
			{
				// At phase 0 the slot maps to a bracket index, which counts only if it appears in
				// the active list for the phase originally asked for.
				int bracketIndex;
				if(!tournamentData.bracketIndexCrossRef.TryGetValue(bracketId, out bracketIndex))
				{
					return -1;
				}
				foreach(int team in tournamentData.phasedActiveTeams[orignalPhase])
				{
					if(team == bracketIndex)
					{
						teamId = bracketIndex;
						break;
					}
				}
			}
			else
			{
				//is not base case, get winning team of each match and compare
				int left = bracketId - Mathf.RoundToInt(Mathf.Pow(10, (phase+1)));
				int leftTeamId = RecursiveGetTeamId(left, phase - 1, orignalPhase);
				int right = left + Mathf.RoundToInt(Mathf.Pow(2, phase - 1));
				int rightTeamId = RecursiveGetTeamId(right, phase - 1, orignalPhase);
				// Max picks the one surviving team, since an eliminated branch yields -1.
				teamId = Mathf.Max(leftTeamId, rightTeamId);
			}

			return teamId;
		}

		/// <summary>
		/// Get the time left until the phase switch.
		/// </summary>
		/// <returns>The time.</returns>
		public float GetTime()
		{
			if(tournamentData != null)
			{
				// Countdown left, e.g. time 3600 fetched 100 seconds ago gives 3500.
				return tournamentData.time - (Time.time - lastCheck);
			}
			// -1 when no data has arrived, which the timer treats as expired.
			return -1;
		}

		public int GetPoints(int phase, int teamId)
		{
			// Phases beyond the recorded array score 0 rather than throwing.
			if(tournamentData.teams[teamId].phases.Length > phase)
			{
				return tournamentData.teams[teamId].phases[phase];
			}
			else
			{
				return 0;
			}
		}

		public int GetCurrentPhase()
		{
			if(tournamentData != null)
			{
				return tournamentData.currentPhase;
			}
			else
			{
				return -1;
			}
		}

		public void WaitForData(System.Action callback)
		{
			// The flag predicate keeps waiting while data is missing, then runs the callback.
			StartCoroutine(VCo.WaitForFlag(()=>{return !dataArrived;}, callback));
		}

		public int GetTeamSlot(int teamId)
		{
			return tournamentData.teams[teamId].bracketIndex;
		}

		public string GetTournamentName()
		{
			if(tournamentData != null)
			{
				return tournamentData.tournamentName;
			}
			// Empty while no data has arrived.
			return string.Empty;
		}

		public void GoToTournament()
		{
			Debug.Log("Saw cutscene = " + Toolbox.game.playerData.GetFlag("sawTurneyCutscene"));
			// The first visit during a running tournament goes to the penthouse cutscene and
			// records the flag; later visits go straight to the bracket.
			if(GetCurrentPhase() > -1 && !Toolbox.game.playerData.GetFlag("sawTurneyCutscene"))
			{
				Toolbox.scene.GoToLocation(Location.Penthouse);
				Toolbox.network.ChangeFlag("sawTurneyCutscene", true,
                    (res) =>
                    {
                        Debug.LogWarning(res.errorMsg);
                        return;
                    }
                );
			}
			else
			{
				Toolbox.scene.GoToLocation(Location.Tournament);
			}
		}
	}

	[System.Serializable]
	public class TournamentData
	{
		public string tournamentId;
		public int currentPhase;
		public float time;

		public int[] activeTeams;

		/// <summary>
		/// The key is a number which represents the phase of which to identify active teams for the BracketUI. 
		/// The value is an array of team due to the changing number of teams per phase.
		/// </summary>
		public Dictionary<int, int[]> phasedActiveTeams;

		public Dictionary<int, TeamData> teams;

		public Dictionary<int, int> bracketIndexCrossRef;

		public City city;
		
		public string tournamentName;

		public TournamentData(TournamentResponse other)
		{
			activeTeams = other.ActiveTeams;
			
			phasedActiveTeams = new Dictionary<int, int[]>();
			foreach(System.Collections.Generic.KeyValuePair<string,int[]> active in other.PhasedActiveTeams)
			{
				// Keys carry a one-character prefix before the phase number, which Substring(1)
				// drops.
				int phase = int.Parse(active.Key.Substring(1));
				phasedActiveTeams.Add(phase, active.Value);
			}
			
			currentPhase = other.CurrentPhase;
			tournamentId = other.TournamentId;
			city = other.City;
			time = other.CountdownEnd;
			tournamentName = other.TournamentName;

			bracketIndexCrossRef = new Dictionary<int, int>();

			//The response class is tightly linked with the original structure, so its data is
			//marshalled back to this class.
			teams = new Dictionary<int, TeamData>();
			foreach(System.Collections.Generic.KeyValuePair<string,TournamentResponse.TeamData> team in other.Teams)
			{
				int teamId = int.Parse(team.Key.Substring(1));
				TeamData teamData = new TeamData(team.Value);
				teams.Add(teamId, teamData);
				// Two teams sharing a bracket index throw here; the indices are logged before
				// rethrowing.
				try
				{
					bracketIndexCrossRef.Add(teamData.bracketIndex, teamId);
				}catch(System.ArgumentException e)
				{
					Debug.LogError("Bracket index ="+teamData.bracketIndex + " TeamID ="+teamId);
					throw e;
				}
			}
		}

		[System.Serializable]
		public class TeamData
		{
			public int bracketIndex;
			public int[] phases;
			
			public TeamData(TournamentResponse.TeamData other)
			{
				bracketIndex = other.BracketIndex;
				
				List<TempData> buffer = new List<TempData>();
				int highestPhase = -1;	//record the phase with the highest value
				foreach(System.Collections.Generic.KeyValuePair<string, int> point in other.Phases)
				{
					int phase = int.Parse(point.Key.Substring(1));
					buffer.Add( new TempData(phase, point.Value) );
					if(highestPhase < phase)
					{
						highestPhase = phase;
					}
				}
                
				//The phases arrive as a dictionary, so the structure is lost. In order to recreate it,
				//I use a temporary buffer to store the shuffled order, then put it back into a exact C# array 
				//structure where "Phase #" is index
				
				phases = new int[highestPhase+1];
				for(int i = 0; i < buffer.Count; i++)
				{
				    phases[buffer[i].phase] = buffer[i].points;
				}
			}

			//tinyClass to hold the temporary data
			private class TempData
			{
				public int phase;
				public int points;
				public TempData(int phase, int points)
				{
					this.phase = phase;
					this.points = points;
				}
			}
		}
	}
}
