// Stands in for the Facebook SDK for Unity (Facebook.Unity): a plain stand-in for running here.
// Nothing goes to the network: logging in succeeds at once with a token made on this machine,
// the same one for every login in this run.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface ILoginResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	internal class LoginResult : ILoginResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}
	}

	public static class FB
	{
		static readonly string machineToken = Guid.NewGuid().ToString("N");

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			if(onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			AccessToken.CurrentAccessToken = new AccessToken(machineToken);
			if(callback != null)
			{
				callback(new LoginResult());
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}
