// Stand-in for Unity's UnityEngine.Debug: every message goes to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Application.Log(message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Application.Log(message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Application.Log(message, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Application.Log(exception, LogType.Exception);
		}
	}
}
