// Stand-in for the AppMetrica plugin: logs each event with Debug.Log and sends nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppMetrica
{
	/// <summary>Always present, so the game's events are logged.</summary>
	public static readonly AppMetrica Instance = new AppMetrica();

	/// <summary>A shared map the game clears and fills before each event: the game's own addition to the plugin.</summary>
	public static readonly Dictionary<string, object> TempMap = new Dictionary<string, object>();

	public void ReportEvent(string message)
	{
		Debug.Log("AppMetrica (stand-in): event " + message);
	}

	public void ReportEvent(string message, Dictionary<string, object> parameters)
	{
		string details = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
		Debug.Log("AppMetrica (stand-in): event " + message + " {" + details + "}");
	}
}
