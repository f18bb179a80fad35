// Stand-in for Unity's UnityEngine.CrashLog.CrashReporting: nothing is reported (engine not available here).
namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static void Init(string cloudProjectId, string appVersion, string appIdentifier) {}
	}
}
