using System;
using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s.Achievements
{

	/// <summary>
	/// An achievement as the init data lists it: goals holds the count needed for each star, in
	/// AchievementsStar order.
	/// </summary>
	[Serializable]
	public class Achievement {
		public AchievementsKey key;
		public string name;
		public string description;
		public int[] goals;
	}

	/// <summary>
	/// The player's standing in one achievement (PlayerData.achievements): the star reached, and
	/// the count made toward the next one.
	/// </summary>
	[Serializable]
	public class AchievementStatus {
		public State state;
		public AchievementsStar star;
		public int progress;
	}

	/// <summary>
	/// Achievements as a social platform reports them: percent done (0 to 100) by the platform's
	/// achievement id.
	/// </summary>
	public class SocialAchievementsData {
		public Dictionary<string, double> progress = new Dictionary<string, double>();
	}

}
