// Stand-in for the AppsFlyer plugin: logs each tracked event with Debug.Log and sends nothing.
using UnityEngine;

public static class AppsFlyer
{
	public static void TrackEvent(string eventName, string eventValue)
	{
		Debug.Log("AppsFlyer (stand-in): event " + eventName + " = " + eventValue);
	}
}
