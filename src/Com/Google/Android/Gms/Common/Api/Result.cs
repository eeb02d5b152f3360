/*
 * Declares a result type that exposes a Status, and a callback whose onResult receives a result of
 * a type constrained to Result.
 */
using UnityEngine;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi;
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
	
	public interface ResultCallback<R> where R : Result
	{
    	void onResult(R arg_Result_1);
	}
}
