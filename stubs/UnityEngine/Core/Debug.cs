// Stand-in for UnityEngine.Debug: messages go to StandIn.Engine.Log (and to standard error when
// the environment variable STANDIN_LOG is 1).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { StandIn.Engine.AddLog("Log", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { StandIn.Engine.AddLog("Warning", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { StandIn.Engine.AddLog("Error", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { StandIn.Engine.ReportException(e); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
	}
}
