using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fishing spot in the water: what bites there (Type), the item a catch gives and how long a
/// cast waits for the bite.
/// </summary>
public class FishController : CachedMonoBehaviour
{
	public static List<FishController> AllFish = new List<FishController>();

	public FishTypes Type;
	public int ItemID = -1;
	public float MinBiteDelay = 2f;
	public float MaxBiteDelay = 6f;

	void OnEnable()
	{
		AllFish.Add(this);
	}

	void OnDisable()
	{
		AllFish.Remove(this);
	}

	/// <summary>
	/// Gives the player the catch; weed does not count as a caught fish.
	/// </summary>
	public void Catch()
	{
		Item item = ShopsManager.S.GetAnyShopItem(ItemID);
		if (item != null)
		{
			Item caught = item.Clone();
			caught.ShopInfo = null;
			caught.Amount = 1;
			GameClient.player.PickUpItem(caught, -1);
		}
		if (Type != FishTypes.WEED)
		{
			GameClient.player.PlayerStatistics.TotalCaughtFishCount++;
		}
	}
}
