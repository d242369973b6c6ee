// Stand-in for the Google Analytics plugin (GoogleAnalyticsV4): logs each hit with Debug.Log and sends nothing.
using UnityEngine;

public class GoogleAnalyticsV4
{
	/// <summary>Always present, so the game's hits are logged.</summary>
	public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

	public void StartSession()
	{
		Debug.Log("GoogleAnalytics (stand-in): session start");
	}

	public void StopSession()
	{
		Debug.Log("GoogleAnalytics (stand-in): session stop");
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics (stand-in): screen " + title);
	}

	/// <summary>An event (category, action); not sent.</summary>
	public void LogEvent(string eventCategory, string eventAction)
	{
		Debug.Log("GoogleAnalytics (stand-in): event " + eventCategory + " / " + eventAction);
	}
}
