// Stand-in for the Unity engine's Debug: log lines go to the console.
using System;

namespace UnityEngine
{
	public static partial class Debug
	{
		/// <summary>Stand-in only: where log lines go (the console by default).</summary>
		public static Action<string> Output = s => Console.WriteLine(s);
		public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogError(object message) { Output("[Error] " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}
}
