/*
 * Writes messages to Unity's console at log, warning or error level, each prefixed with its
 * context in brackets, such as "[iCloud] message".
 */
using UnityEngine;

namespace Tortavel.ToolKit
{
	public enum LoggerContext
	{
		General,
		iCloud
	}

	public static class ZedLogger
	{
		public static void Log(string message, LoggerContext context = LoggerContext.General)
		{
			Debug.Log("[" + context + "] " + message);
		}

		public static void LogWarning(string message, LoggerContext context = LoggerContext.General)
		{
			Debug.LogWarning("[" + context + "] " + message);
		}

		public static void LogError(string message, LoggerContext context = LoggerContext.General)
		{
			Debug.LogError("[" + context + "] " + message);
		}
	}
}
