/*
 * Enums naming each achievement, its star tier and whether it is in progress or achieved. The
 * explicit values stay fixed even if members are reordered.
 */
using System;

namespace Com.SelteTro.Loaded8s.Achievements
{

	public enum AchievementsKey {
		WinInARow = 0,
		WinGames = 1,
		Pair = 2,
		TwoPair = 3,
		ThreeOfAKind = 4,
		Straight = 5,
		Flush = 6,
		FullHouse = 7,
		FourOfAKind = 8,
		StraightFlush = 9,
		RoyalFlush = 10,
		Loaded8s = 11,
		FiveZeroInARow = 12,
		FiveZeroWin = 13
	}

	public enum AchievementsStar {
		One = 0,
		Two = 1,
		Three = 2
	}

	public enum State {
		Progress = 0,
		Achieved = 1
	}

}
