using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A passage between two parts of a map: marker N lies between parts N and N + 1. The HUD's arrows
/// point at the passage when their target is in another part. Instance is the last marker made,
/// for maps with a single passage.
/// </summary>
public class ZonesPassageMarker : CachedMonoBehaviour
{
	public int Index;

	public static ZonesPassageMarker Instance { get; private set; }
	private static List<ZonesPassageMarker> markers = new List<ZonesPassageMarker>();

	/// <summary>
	/// The marker with this index, or null.
	/// </summary>
	public static ZonesPassageMarker GetMarkerByIndex(int index)
	{
		for (int i = 0; i < markers.Count; i++)
		{
			if (markers[i].Index == index)
			{
				return markers[i];
			}
		}
		return null;
	}

	void Awake()
	{
		Instance = this;
		markers.Add(this);
	}

	void OnDestroy()
	{
		markers.Remove(this);
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
