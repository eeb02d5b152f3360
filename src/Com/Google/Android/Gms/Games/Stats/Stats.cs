/*
 * Describes a player-statistics API. Stats.loadPlayerStats takes a client and a bool and returns a
 * pending result. The load result extends Result, so a caller can check its Status before asking
 * it for PlayerStats.
 */
using UnityEngine;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi;
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
	/// <summary>
	/// Read-only set of per-player figures: the float getters return averages, percentiles and
	/// probabilities, and the int getters return counts and day totals.
	/// </summary>
	public interface PlayerStats
	{
		float getAverageSessionLength();
		
		float getChurnProbability();
		
		int getDaysSinceLastPlayed();
		
		int getNumberOfPurchases();
		
		int getNumberOfSessions();
		
		float getSessionPercentile();
		
		float getSpendPercentile();
		
		float getSpendProbability();
		
		float getHighSpenderProbability();
		
		float getTotalSpendNext28Days();
	}

	public interface Stats
	{
		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);    
	}
	
	public interface Stats_LoadPlayerStatsResult : Result
	{
		PlayerStats getPlayerStats();
	}
}
