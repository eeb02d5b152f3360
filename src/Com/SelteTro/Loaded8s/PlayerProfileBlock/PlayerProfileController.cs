/*
 * Runs the profile screen. PlayerProfileController keeps a single instance, copies the Toolbox
 * player data into a player record, and slides the profile block in and out, turning the global UI
 * off while it is open. Its DataController panels share one Open that slides out and hides both
 * sections; Achievements then fills and shows its own section. PlayerProfileClicked and
 * AchievementsClicked open every panel of the matching type.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.PlayerProfileBlock {
	public class Achievements : DataController
	{
		public UnityEngine.UI.Text textA;
		public UnityEngine.UI.Text textB;
		public UnityEngine.UI.Text textC;

		/// <summary>
		/// One line for each achievement of the init data: its name (textA), the stars reached of
		/// its goals (textB) and the player's count toward the next goal, or "Done" (textC).
		/// </summary>
		public override void Populate(PlayerProfileController.player profile, PlayerData pData)
		{
			System.Text.StringBuilder names = new System.Text.StringBuilder();
			System.Text.StringBuilder stars = new System.Text.StringBuilder();
			System.Text.StringBuilder progress = new System.Text.StringBuilder();
			foreach(Com.SelteTro.Loaded8s.Achievements.Achievement a in Toolbox.game.initData.achievements)
			{
				Com.SelteTro.Loaded8s.Achievements.AchievementStatus status = null;
				if(pData.achievements != null)
				{
					// TryGetValue leaves status null when the key is missing.
					pData.achievements.TryGetValue(a.key, out status);
				}
				// A status means its star is reached; none means no star yet.
				int reached = status == null ? 0 : status.state == Com.SelteTro.Loaded8s.Achievements.State.Achieved ? a.goals.Length : (int)status.star + 1;
				// Example with three goals: star 0 not yet achieved gives reached 1, so textB
				// shows 1/3 and textC shows the progress over goals[1]. State.Achieved gives 3/3
				// and Done.
				bool done = reached >= a.goals.Length;
				names.AppendLine(a.name);
				// Min caps the shown stars at the goal count when star + 1 goes past it.
				stars.AppendLine(System.Math.Min(reached, a.goals.Length) + "/" + a.goals.Length);
				progress.AppendLine(done ? "Done" : (status != null ? status.progress : 0) + "/" + a.goals[reached]);
			}
			// TrimEnd drops the line break left by the last AppendLine.
			textA.text = names.ToString().TrimEnd();
			textB.text = stars.ToString().TrimEnd();
			textC.text = progress.ToString().TrimEnd();
		}

		public override void Open()
		{
			base.Open();
			// Each time it opens, the panel fills from the controller's stored profile and the
			// live Toolbox player data.
			Populate(PlayerProfileController.Instance.playerProfile, Toolbox.game.playerData);
			PlayerProfileController.Instance.achievements.SlideIn();
			achievements.Appear();
		}
	}

	public class DataController : MonoBehaviour
	{
		public DisappearingUIElement profileInfo;
		public DisappearingUIElement achievements;

		public virtual void Open()
		{
			// The base Open clears both sections, so a subclass can then show only its own.
			PlayerProfileController.Instance.achievements.SlideOut();
			PlayerProfileController.Instance.profileInfo.SlideOut();
			profileInfo.Disappear();
			achievements.Disappear();
		}

		public virtual void Populate(PlayerProfileController.player profile, PlayerData pData)
		{
		}
	}
	public class PlayerProfileController : MonoBehaviour {
		public class player
		{
			public int yonis;
			public int level;
			public int experience;
			public int juicePoints;

			public int teamId;

			public long userTeamPoints;

			public player(string avatar, int playerYonis, string playerName, int playerLevel, int playerExp, int playerJP, int team, long playerTeamPoints)
			{
				yonis = playerYonis;
				level = playerLevel;
				experience = playerExp;
				juicePoints = playerJP;
				teamId = team;
				userTeamPoints = playerTeamPoints;
			}
		}


		private static PlayerProfileController instance = null;

		public SlidingUIElement profileBlock;
		public SlidingUIElement profileInfo;
		public SlidingUIElement achievements;

		public player playerProfile;

		public DataController[] data;

		public static PlayerProfileController Instance
		{
			get
			{
				return instance;
			}
		}

		private void Awake()
		{
			// A second controller destroys its whole game object, and the first instance stays.
			if (instance != null)
			{
				Destroy(this.gameObject);
			}
			else
			{
				instance = this;
			}
		}

		// Use this for initialization
		void Start ()
		{
			GetInformation();
		}
	
		// Update is called once per frame
		void Update () {
			
		}

		void GetInformation()
		{
			// Runs at Start and again on each OpenProfile, so the record matches the current
			// player data.
			playerProfile = new player(Toolbox.game.playerData.avatar,
				Toolbox.game.playerData.myYonies,
				Toolbox.game.playerData.displayName,
				Toolbox.game.playerData.level,
				Toolbox.game.playerData.experience,
				Toolbox.game.playerData.juicePoints,
				Toolbox.game.playerData.teamId,
				Toolbox.game.playerData.teamExperienceContribution);
		}

		public void OpenProfile()
		{
			Toolbox.globalUI.ChangeUIStatus(UIStatus.OFF);
			GetInformation();
			profileBlock.SlideIn();
		}

		public void CloseProfile()
		{
			profileBlock.SlideOut();
			Toolbox.globalUI.ChangeUIStatus(UIStatus.ON);
        }

		public void PlayerProfileClicked()
		{
			foreach (DataController controller in data)
			{
				// Opens every ProfileInfo panel in data; other panels are skipped.
				if (controller is ProfileInfo)
					controller.Open();
			}
		}

		public void AchievementsClicked()
		{
			foreach (DataController controller in data)
			{
				if (controller is Achievements)
					controller.Open();
			}
		}
		
	}
}
