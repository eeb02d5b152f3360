/*
 * Inspector table of team ids with start and win icons. The linear search returns null when no id
 * matches, and the bracket view treats that as no team.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s.Tournament 
{
	public class TeamsInTournament : MonoBehaviour 
	{
		public List<TeamUI> teamsUI;

		public Sprite noTeamSprite;

		public TeamUI GetTeamUI(int teamid)
		{
			foreach(TeamUI team in teamsUI)
			{
				if(team.id == teamid)
				{
					return team;
				}
			}

			return null;
		}

		[System.Serializable]
		public class TeamUI
		{
			public int id;

			public Sprite beginIcon;

			public Sprite winIcon;
		}
	}
}
