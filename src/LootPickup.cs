using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loot bag: its items are drawn from a drop list when it appears. Unless told to ignore it, the
/// bag vanishes after its time to live, and it goes as soon as it is empty.
/// </summary>
public class LootPickup : PickupObject
{
	public float TTL = 300f;

	[System.NonSerialized]
	public int DropListID = -1;
	[System.NonSerialized]
	public bool IgnoreTTL;
	[System.NonSerialized]
	public int SpawnZoneID = -1;

	private List<Item> items = new List<Item>();
	private float liquidationTime;

	void Start()
	{
		liquidationTime = Time.time + TTL;
		items = GameClient.player.GenerateItemsList(DropListID, SpawnZoneID) ?? items;
	}

	public override Item GetItemData()
	{
		return items.Count > 0 ? items[0] : null;
	}

	public override void TryToPickItem()
	{
		UI.StartItemsAggregation();
		for (int i = items.Count - 1; i >= 0; i--)
		{
			if (pickItem(items[i]))
				items.RemoveAt(i);
		}
		UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
	}

	protected override void Update()
	{
		base.Update();

		if (items.Count == 0 || (!IgnoreTTL && Time.time >= liquidationTime))
			Destroy(CachedGameObject);
	}
}
