// Stands in for the native Game Center sign-in plugin: a plain stand-in for running here.
// This machine is not an iPhone and has no Game Center, so it answers with error 4 (not iOS).
using System;
using System.Collections;

public static class GameCenter
{
	public class VerificationData
	{
		public int err;
		public string playerId;
		public string username;
		public string url;
		public string signature;
		public string salt;
		public ulong timeStamp;
	}

	/// <summary>
	/// Run as a coroutine; calls back one frame later.
	/// </summary>
	public static IEnumerator Authenticate(Action<VerificationData> callback)
	{
		yield return null;
		VerificationData data = new VerificationData();
		data.err = 4;
		callback(data);
	}
}
