using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bag the player's inventory was dropped in at death. Walking into it gives the items back;
/// at LiquidationTime (real time) it is gone.
/// </summary>
public class PlayerBag : CachedMonoBehaviour
{
	[HideInInspector]
	public DroppedItemsStorage DroppedInventory;
	[HideInInspector]
	public float LiquidationTime;

	void Update()
	{
		if (Time.realtimeSinceStartup >= LiquidationTime)
		{
			Destroy(CachedGameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer != 11)
		{
			return;
		}
		Player player = GameClient.player;
		for (int i = DroppedInventory.ItemsCount - 1; i >= 0; i--)
		{
			player.PickUpItem(DroppedInventory[i], -1);
		}
		DroppedInventory.Clear();
		player.DroppedStorages.Remove(DroppedInventory.ServerID);
		// Its recovery task is done: reported (its message) and dropped, so the bag is not laid out again.
		List<TaskData> tasks = new List<TaskData>();
		player.tasksManager.GetTasks(TaskTypes.RECOVER_INVENTORY, BaseTaskData.States.ACTIVE, player.LoadedLocationID, ref tasks);
		TaskData task = tasks.Find(t => t.UserIndex == DroppedInventory.ServerID);
		if (task != null)
		{
			task.State = BaseTaskData.States.COMPLETED;
			player.tasksManager.ReportCompletedTask(task);
			player.tasksManager.RevokeTask(task);
		}
		FPSPlayer.Instance.OnPickedDroppedItems();
		Destroy(CachedGameObject);
	}
}
