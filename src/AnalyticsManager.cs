using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Analytics tracking. No analytics service is reachable here, so every hit is written to the log.
/// </summary>
public static class AnalyticsManager
{
	public static void TrackScreen(string screenName)
	{
		Debug.Log("Analytics: screen " + screenName);
	}

	public static void TrackEvent(string eventName, Dictionary<string, object> parameters)
	{
		Debug.Log("Analytics: event " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
	}

	public static void TrackTiming(string category, float time, string name, string label)
	{
		Debug.Log(string.Format("Analytics: timing {0}/{1}/{2} {3:0.00}s", category, name, label, time));
	}
}
