// Stand-in for the engine's analytics services: analytics is not a job here, so an event is dropped and reported as sent,
// and remote settings never arrive (every key reads as its default).
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName) => AnalyticsResult.Ok;
	}
}

namespace UnityEngine
{
	public static class RemoteSettings
	{
		public static void ForceUpdate() { }
		public static bool GetBool(string key) => false;
	}
}
