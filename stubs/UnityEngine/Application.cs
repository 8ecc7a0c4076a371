// Stand-in for Unity's UnityEngine.Application: the data folder (src/Assets), scene loading through
// the player, quitting, and the log.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// isEditor is always false here, even under tests; Unity gives true inside the editor.
	/// </summary>
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static string s_dataPath;

		// The game's Assets folder: src/Assets of the checkout that the program runs from.
		public static string dataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
					{
						string candidate = Path.Combine(dir.FullName, "src", "Assets");
						if (Directory.Exists(candidate))
						{
							s_dataPath = candidate;
							break;
						}
					}
				}
				return s_dataPath;
			}
		}

		// Set by the player: where the game keeps what it saves.
		public static string persistentDataPath { get; set; }

		// Set by the player: true when it plays as a phone.
		public static bool isMobilePlatform { get; set; }

		public static bool isEditor
		{
			get { return false; }
		}

		public static void Quit()
		{
			PlayerLoop.quitRequested = true;
		}

		public static void LoadLevel(string name)
		{
			PlayerLoop.Load(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			PlayerLoop.Load(name, true);
		}

		internal static void Log(object message, LogType type)
		{
			LogCallback log = logMessageReceived;
			if (log != null)
			{
				Exception e = message as Exception;
				log(e != null ? e.GetType().Name + ": " + e.Message : Convert.ToString(message), e != null ? e.StackTrace : string.Empty, type);
			}
		}
	}
}
