// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + (message == null ? "Null" : message.ToString()));
		}

		internal static void LogError(object message)
		{
			Console.WriteLine("Error: " + (message == null ? "Null" : message.ToString()));
		}

		// not Unity API: how many exceptions have been printed since the start (tests read it)
		public static int ExceptionCount;

		// as Unity prints an exception thrown by a script: the frame loop goes on
		internal static void LogException(Exception e)
		{
			ExceptionCount++;
			Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}
}
