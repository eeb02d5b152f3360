// Stands in for the Java-side Google Play services types (Com.Google.Android.Gms) that the
// plugin's bindings name: a plain stand-in for running here. There is no Android runtime here;
// the types hold nothing.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public class PendingResult<R>
	{
	}

	public class GoogleApiClient
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
