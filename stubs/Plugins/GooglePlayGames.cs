// Stands in for the Google Play Games plugin for Unity (GooglePlayGames): a plain stand-in for
// running here. Nothing goes to the network: signing in succeeds at once with a user id made on
// this machine, the same one for every sign-in in this run.
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		internal bool requestServerAuthCode;

		public class Builder
		{
			readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

			public Builder RequestServerAuthCode(bool forceRefresh)
			{
				config.requestServerAuthCode = true;
				return this;
			}

			// No id token or OAuth scope exists on this machine: these two change nothing.
			public Builder RequestIdToken()
			{
				return this;
			}

			public Builder AddOauthScope(string scope)
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return config;
			}
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	/// <summary>
	/// The plugin's own log, written only while PlayGamesPlatform.DebugLogEnabled is set.
	/// </summary>
	internal static class PluginLog
	{
		internal static bool enabled;

		internal static void Write(string message)
		{
			if(enabled)
			{
				UnityEngine.Debug.Log("[Play Games] " + message);
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if(instance == null)
				{
					InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
				}
				return instance;
			}
		}

		public static bool DebugLogEnabled
		{
			get { return PluginLog.enabled; }
			set { PluginLog.enabled = value; }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
			PluginLog.Write("initialized");
		}

		/// <summary>
		/// Makes this platform the one behind UnityEngine.Social.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			PluginLog.Write("activated");
			return Instance;
		}

		static readonly string machineUserId = Guid.NewGuid().ToString("N");

		readonly PlayGamesClientConfiguration configuration;
		readonly LocalUser user;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.configuration = configuration;
			user = new LocalUser();
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>
		/// "0" while nobody is signed in.
		/// </summary>
		public string GetUserId()
		{
			return user.id ?? "0";
		}

		/// <summary>
		/// A new one-time code for each call, or null when not signed in or the configuration did
		/// not ask for one.
		/// </summary>
		public string GetServerAuthCode()
		{
			if(user.id == null || !configuration.requestServerAuthCode)
			{
				return null;
			}
			return Guid.NewGuid().ToString("N");
		}

		public void SignOut()
		{
			user.id = null;
			PluginLog.Write("signed out");
		}

		class LocalUser : ILocalUser
		{
			internal string id;

			public void Authenticate(Action<bool> callback)
			{
				id = machineUserId;
				PluginLog.Write("signed in as " + id);
				callback(true);
			}
		}
	}
}
