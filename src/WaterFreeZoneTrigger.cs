using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A zone where the water under the player is only a puddle (of water or acid) to gather from, not
/// water to wade through.
/// </summary>
public class WaterFreeZoneTrigger : MonoBehaviour
{
	public enum ZoneTypes
	{
		NONE,
		WATER,
		ACID,
	}

	public ZoneTypes ZoneType = ZoneTypes.WATER;

	/// <summary>
	/// Zones the player is in, in the order entered; the last one entered names the puddle.
	/// </summary>
	private static List<WaterFreeZoneTrigger> enteredZones = new List<WaterFreeZoneTrigger>();

	public static bool IsPlayerInWaterFreeZone(out ZoneTypes zoneType)
	{
		zoneType = enteredZones.Count > 0 ? enteredZones[enteredZones.Count - 1].ZoneType : ZoneTypes.NONE;
		return enteredZones.Count > 0;
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (col.gameObject.layer == 11 && !enteredZones.Contains(this))
			enteredZones.Add(this);
	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == 11)
			enteredZones.Remove(this);
	}

	void OnDestroy()
	{
		enteredZones.Remove(this);
	}
}
