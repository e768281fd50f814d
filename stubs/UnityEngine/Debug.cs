// Stand-in for Unity's Debug: messages go to the console and into Debug.logs; DrawLine (nothing is
// drawn here) is recorded in Debug.lines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		// every message logged, in order (an exception's text is its ToString())
		public static readonly List<(LogType type, string message)> logs = new List<(LogType type, string message)>();

		// every DrawLine, in order
		public static readonly List<(Vector3 start, Vector3 end, Color color, float duration)> lines = new List<(Vector3 start, Vector3 end, Color color, float duration)>();

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
		{
			lock (lines)
				lines.Add((start, end, color, duration));
		}

		private static void Write(LogType type, object message)
		{
			var text = message == null ? "Null" : message.ToString();
			lock (logs)
				logs.Add((type, text));
			if (type == LogType.Log)
				Console.WriteLine(text);
			else
				Console.Error.WriteLine(type + ": " + text);
		}

		internal static void Reset()
		{
			lock (logs)
				logs.Clear();
			lock (lines)
				lines.Clear();
		}
	}
}
