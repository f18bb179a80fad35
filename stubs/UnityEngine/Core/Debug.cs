// Stand-in for Unity's Debug: logs to standard output and raises EngineStandIn.LogMessage.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message) { EngineStandIn.Emit(LogType.Log, message); }
		/// <summary>
		/// The context argument is ignored in this stub; in Unity it ties the console entry to that
		/// object, which is highlighted when the entry is clicked.
		/// </summary>
		public static void Log(object message, Object context) { EngineStandIn.Emit(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { EngineStandIn.Emit(LogType.Log, Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { EngineStandIn.Emit(LogType.Log, Format(format, args)); }
		public static void LogWarning(object message) { EngineStandIn.Emit(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { EngineStandIn.Emit(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { EngineStandIn.Emit(LogType.Warning, Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { EngineStandIn.Emit(LogType.Warning, Format(format, args)); }
		public static void LogError(object message) { EngineStandIn.Emit(LogType.Error, message); }
		public static void LogError(object message, Object context) { EngineStandIn.Emit(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { EngineStandIn.Emit(LogType.Error, Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { EngineStandIn.Emit(LogType.Error, Format(format, args)); }
		public static void LogException(Exception exception) { EngineStandIn.Emit(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { EngineStandIn.Emit(LogType.Exception, exception); }

		static string Format(string format, object[] args)
		{
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format;
			}
		}
	}
}
