/*
 * The game's analytics entry point: every event goes to each adapter created in Init.
 */
using System.Collections.Generic;

public static class Analytics
{
	static List<IAnalyticsAdapter> adapters;

	public static void Init()
	{
		if (adapters != null) {
			return;
		}
		adapters = new List<IAnalyticsAdapter>();
		adapters.Add(new LogAnalyticsAdapter());
	}

	public static void Event(string name, Dictionary<string, object> parameters)
	{
		Init();
		foreach (IAnalyticsAdapter adapter in adapters) {
			adapter.Event(name, parameters);
		}
	}
}
