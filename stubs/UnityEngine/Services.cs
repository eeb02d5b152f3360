// Stands in for the Unity engine (for running the scripts here): the log, the application and
// device settings of a desktop player. Logs go to the console.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Log,
		Exception
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}

		// Pauses the editor; a player has none, so it is only logged.
		public static void Break()
		{
			Console.WriteLine("Debug.Break");
		}
	}

	public enum RuntimePlatform
	{
		IPhonePlayer,
		LinuxPlayer
	}

	public enum ThreadPriority
	{
		Low,
		BelowNormal,
		Normal,
		High
	}

	public static class Application
	{
		static string dataPath;

		// The host sets the folder (it is created when set); unset, it is the working folder.
		public static string persistentDataPath
		{
			get { return dataPath ?? Environment.CurrentDirectory; }
			set
			{
				Directory.CreateDirectory(value);
				dataPath = value;
			}
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }

		// -1: no target; the host reads it to pace frames.
		public static int targetFrameRate { get; set; } = -1;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		// Set by Quit; the host ends its frame loop when it sees it.
		public static bool quitRequested { get; private set; }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}

		// No browser here: the address is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class SystemInfo
	{
		static string deviceId;

		// A hash of the machine and user names: the same on every run on this machine.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (deviceId == null)
				{
					using (SHA1 sha = SHA1.Create())
					{
						byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
						deviceId = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
					}
				}
				return deviceId;
			}
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput,
		Hidden
	}

	public static class Handheld
	{
		// No video player here: the file is logged and the call returns at once.
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
		}
	}
}
