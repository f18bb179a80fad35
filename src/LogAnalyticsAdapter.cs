/*
 * Analytics adapter that writes each event to the log (no analytics service is connected).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LogAnalyticsAdapter : IAnalyticsAdapter
{
	public void Event(string name)
	{
		Debug.LogFormat("Analytics: {0}", name);
	}

	public void Event(string name, Dictionary<string, object> parameters)
	{
		// A null parameter dictionary falls back to the name-only line.
		if (parameters == null) {
			Event(name);
			return;
		}
		// Doubled braces print literally, so name "start" with level=3 and mode=hard logs
		// "Analytics: start {level=3, mode=hard}", with pairs in the dictionary's enumeration
		// order.
		Debug.LogFormat("Analytics: {0} {{{1}}}", name, string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
	}

	public void Purchase(string productId, string currency, float price)
	{
		// Price comes before currency, e.g. "Analytics: purchase gems 0.99 USD".
		Debug.LogFormat("Analytics: purchase {0} {1} {2}", productId, price, currency);
	}

	public void Error(AnalyticsErrorType errorType, string errorMessage)
	{
		Debug.LogFormat("Analytics: {0} {1}", errorType, errorMessage);
	}
}
