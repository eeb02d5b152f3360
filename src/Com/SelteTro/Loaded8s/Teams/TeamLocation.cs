/*
 * Runs the teams screen as a scene singleton. Start shows the loading overlay and fetches all
 * teams, which are sorted, ranked and mirrored into TeamGlobalController. The player's team id
 * then decides the path. With id 0 (no team), it buys the jp25 item and opens the team chooser.
 * With any other id, it fetches that team's top members and opens its information view. Joining
 * stores the chosen id and asks for confirmation; on success it refreshes the player's team,
 * points and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s.Teams
{
	public class TeamLocation : MonoBehaviour
	{
		public List<TeamData.Team> allTeamsHolder;
		/// <summary>
		/// Replaced only when a GetTeam reply has members, so a reply without them keeps the
		/// previous list.
		/// </summary>
		public List<TeamData.Members> topMembersHolder;
		public Image teamIconToDisplay;

		static TeamLocation instance;
		public static TeamLocation Instance {
			get { return instance; }
		}

		public ChooseTeamView chooseTeamItem;
		public InformationView informationView;

		int playerTeamId = 0;
		public int PlayerTeamId {
			get { return playerTeamId;}
		}

		long playerTeamPoints = 0;
		public long PlayerTeamPoints {
			get { return playerTeamPoints;}
		}

		/// <summary>
		/// Stays true until GetJP hides the loading overlay, so the overlay is hidden only once.
		/// </summary>
		public bool concealing = true;

		/// <summary>
		/// Holds the id between JoinTeam and the parameterless JoinTeamRequest that the Yes button
		/// calls.
		/// </summary>
		int joinTeamId;
		public void JoinTeam(int teamId, System.Action onNoClicked)
		{
			joinTeamId = teamId;
			Toolbox.message.YesNo(SmartLocalization.LanguageManager.Instance.GetTextValue("join-team"), JoinTeamRequest, onNoClicked);
		}

		void JoinTeamRequest()
		{
			Toolbox.network.JoinTeam(joinTeamId, (RegisterToTeamResponse res) => {
				switch(res.error)
				{
				case ErrorType.ALL_FINE:
					// Re-read from player data after the join, not taken from joinTeamId.
					playerTeamId = GetPlayerTeamId();
					playerTeamPoints = Toolbox.game.playerData.teamExperienceContribution;
					teamIconToDisplay.sprite = TeamGlobalController.Instance.GetTeamSprite(playerTeamId);
					chooseTeamItem.JoinTeamSucceeded(joinTeamId);
					break;
				case ErrorType.RESULT:
					// Error code 3 calls NotEnoughtYonis; other server errors and all network
					// errors report a failed join.
					if(res.errorCode == 3)
					{
						chooseTeamItem.NotEnoughtYonis();
					}
					else
					{
						chooseTeamItem.JoinTeamFailed(joinTeamId);
						Debug.Log(res.error+" "+res.errorMsg);
					}
					break;
				default:
					chooseTeamItem.JoinTeamFailed(joinTeamId);
					Debug.Log(res.error+" "+res.errorMsg);
					break;
				}
			});
		}

		public void DisappearUI()
		{
			Toolbox.globalUI.ChangeUIStatus(UIStatus.PROFILE);
		}

		public void AppearUI()
		{
			Toolbox.globalUI.ChangeUIStatus(UIStatus.ON);
		}

		public void GetTopMembers()
		{
			Toolbox.network.GetTeam(playerTeamId.ToString(), (GetTeamResponse response) => {
				switch (response.error)
				{
				case ErrorType.ALL_FINE:
					if (response.topMembers != null)
					{
						topMembersHolder = new List<TeamData.Members>();
						foreach (var member in response.topMembers)
						{
							topMembersHolder.Add(new TeamData.Members(member.name, member.points.ToString(), member.rank.ToString(), AvatarController.Instance.GetSprite(member.avatar)));
						}
						topMembersHolder.Sort();
					}
					TopMembersDataReceived(playerTeamId);
					break;
				default:
					Debug.Log(response.error+": "+response.errorMsg);
					// The team's details open without the top members.
					OpenInformation();
					break;
				}
			});
		}

		/// <summary>
		/// A linear search by id that returns null when no team matches, so TopMembersDataReceived
		/// needs its teamId to be in allTeamsHolder.
		/// </summary>
		public TeamData.Team GetTeamData(int id)
		{
			foreach (var team in allTeamsHolder)
			{
				if(team.id == id)
				{
					return team;
				}
			}
			return null;
		}

		void Awake()
		{
			// Returning after Destroy keeps the first instance registered.
			if(instance != null)
			{
				Destroy(this.gameObject);
				return;
			}
			instance = this;
		}

		// Use this for initialization
		void Start () {
			concealing = true;
			Toolbox.loading.ShowLoading(null);
			GetAllTeams ();
		}

		public void OpenChoosingTeam()
		{
			chooseTeamItem.OpenView(allTeamsHolder, playerTeamId);
		}

		public void OpenInformation()
		{
			teamIconToDisplay.sprite = TeamGlobalController.Instance.GetTeamSprite(playerTeamId);
			informationView.OpenView(allTeamsHolder, playerTeamId);
		}

		void GetAllTeams()
		{
			Toolbox.network.GetTeams ((GetTeamsResponse response) => {
				switch (response.error)
				{
				case ErrorType.ALL_FINE:
					Debug.Log(response.error+": "+response.errorMsg+ "Teams All Fine");
					allTeamsHolder = new List<TeamData.Team>();
					foreach (var team in response.teams)
					{
						// Teams with id 0 are left out, matching 0 meaning "no team" for the
						// player.
						if(team.teamId != 0)
						{
							InitTeamsHolder(team);
						}
					}
					allTeamsHolder.Sort();
					// Ranks follow the sorted order, so ranking depends on the team type's own
					// comparison.
					SetTeamRank(allTeamsHolder);
					// The listener is added once per successful fetch, which Start triggers.
					chooseTeamItem.teamSelector.onSelectedChagned.AddListener(chooseTeamItem.SelectedTeamChanged);
					AllTeamsDataReceieved();
					break;
				default:
					Debug.Log(response.error+": "+response.errorMsg);
					Toolbox.loading.HideLoading(null);
					break;
				}
			});
		}

		void AllTeamsDataReceieved()
		{
			playerTeamId = GetPlayerTeamId();
			playerTeamPoints = Toolbox.game.playerData.teamExperienceContribution;
			teamIconToDisplay.sprite =  TeamGlobalController.Instance.GetTeamSprite(playerTeamId);

			// 0 means the player has no team yet.
			if(playerTeamId == 0)
			{
				GetJP ();
			}
			else
			{
				GetTopMembers ();
			}
		}

		public void TopMembersDataReceived(int teamId)
		{
			GetTeamData(teamId).topMembers = topMembersHolder;
			OpenInformation ();
		}

		void GetJP()
		{
			// Every reply opens the chooser; only success shows the 25jp message and hides the
			// loading overlay.
			Toolbox.network.BuyItem ("jp25", (BuyItemResponse res) => {
				switch(res.error)
				{
				case ErrorType.ALL_FINE:
					Toolbox.message.OK("25jp", null);
					if(concealing)
					{
						Toolbox.loading.HideLoading(null);
						concealing = false;
					}
					OpenChoosingTeam();
					break;
				case ErrorType.PERLIMINARY:
					Debug.Log("No Token, you arent connected to the game .... wtf are you doing here ?!");
					OpenChoosingTeam();
					break;
				case ErrorType.NETWORK:
					Debug.Log("Network error occured while retrieving store items: "+res.errorMsg);
					OpenChoosingTeam();
					break;
				case ErrorType.RESULT:
					// Code 43 skips the error log; both branches open the chooser.
					if(res.errorCode == 43)
					{
						OpenChoosingTeam();
					}
					else
					{
						Debug.Log("Serverside error occured while retriving store items: "+res.errorMsg);
						OpenChoosingTeam();
					}
					break;
				}
			});
		}

		int GetPlayerTeamId()
		{
			return GameController.Instance.playerData.teamId;
		}

		int teamCount = 0;
		void InitTeamsHolder(GetTeamsResponse.Team team)
		{
			teamCount++;

			if(team.teamId != 0)
			{
				TeamData.Team newTeam = new TeamData.Team(team.teamId, TeamGlobalController.Instance.GetTeamSprite(team.teamId), team.points, team.displayName, null, team.members);
			
				allTeamsHolder.Add(newTeam);
			}
		}

		void SetTeamRank(List<TeamData.Team> allTeam)
		{
			// For example, three sorted teams get ranks 1, 2 and 3. Each rank and point total is
			// copied to TeamGlobalController's entry for the same id.
			int rank = 1;
			foreach (var team in allTeam)
			{
				team.rank = rank;
				TeamGlobalController.Instance.GetTeamData(team.id).rank = rank;
				TeamGlobalController.Instance.GetTeamData(team.id).points = team.teamPoints;
				rank++;
			}
		}
}
}
