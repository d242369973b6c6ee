using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quest zone of the scene: a trigger box that records whether the layer 11 collider (the
/// player) is inside, and tells the tasks when the player enters (for REACH_ZONE quests and
/// deliveries).
/// </summary>
public class QuestZoneTrigger : CachedMonoBehaviour
{
	public int ID = -1;

	private static Dictionary<int, QuestZoneTrigger> zonesMap = new Dictionary<int, QuestZoneTrigger>();
	private static HashSet<int> enteredZones = new HashSet<int>();

	/// <summary>
	/// The loaded zone with this ID, or null.
	/// </summary>
	public static QuestZoneTrigger GetZone(int id)
	{
		QuestZoneTrigger zone;
		return zonesMap.TryGetValue(id, out zone) ? zone : null;
	}

	public static bool HasPlayerEnteredZone(int id)
	{
		return enteredZones.Contains(id);
	}

	void Start()
	{
		zonesMap[ID] = this;
	}

	void OnDestroy()
	{
		if (GetZone(ID) == this)
		{
			zonesMap.Remove(ID);
			enteredZones.Remove(ID);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 11 && enteredZones.Add(ID))
		{
			GameClient.player.tasksManager.OnPlayerEnteredZone(ID);
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == 11)
		{
			enteredZones.Remove(ID);
		}
	}
}
