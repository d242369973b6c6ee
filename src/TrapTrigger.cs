/*
 * Wraps a Trap data object as a placed construction and keeps all live instances in AllTraps for
 * the range and count queries. When a collider on layer 11 enters or stays in the trigger while
 * the trap holds items, every item is moved into the player's inventory under one aggregated
 * pickup message. OnUpdate shows a label with durability and item status within visibility range,
 * and a time skip the trap cannot survive destroys the object. Save and Load store a version byte,
 * the prefab name, the manual-placement flag and the trap data in that order.
 */
using System.IO;
using UnityEngine;

public class TrapTrigger : Construction
{
	public float VisibilityDistance = 10f;
	public float LabelHeightOffset = 1.5f;
	
	[System.NonSerialized]
	[HideInInspector]
	public Trap TrapInstance;
	
	private ThreeDimensionalLabel label;
	private float sqrVisibilityDistance;

	/// <summary>
	/// Awake adds each instance, loaded ones included, and OnDestroy removes it.
	/// </summary>
	public static BetterList<TrapTrigger> AllTraps = new BetterList<TrapTrigger>();
	private static byte version = 1;

	/// <summary>
	/// Distance is horizontal with an inclusive range. Traps are always reported as active, and the
	/// results are appended to objectsList.
	/// </summary>
	public static void GetTraps(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
		
		for (int i = 0; i < AllTraps.size; ++i)
		{
			TrapTrigger t = AllTraps[i];
			
			if (t.IsPlacedManually)
			{
				continue;
			}
			
			playerPos.y = t.CachedTransform.position.y;
			
			float sqrDist = (playerPos - t.CachedTransform.position).sqrMagnitude;
			if (sqrDist >= minSquareDistance && sqrDist <= maxSquareDistance)
			{
				objectsList.Add(new ConstructionData(t.CachedTransform, sqrDist, ConstructionData.ConstructionTypes.TRAP, true));
			}
		}
	}
		
	public static int GetTrapsCount(int itemID)
	{
		int count = 0;
		
		for (int i = 0; i < AllTraps.size; ++i)
		{
			TrapTrigger t = AllTraps[i];
			
			if (t.TrapInstance.ItemID == itemID)
			{
				++count;
			}
		}
		
		return count;
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 11 && TrapInstance != null && TrapInstance.ItemsCount > 0)
		{
			giveLootToPlayer();
		}
	}
	
	/// <summary>
	/// Stay runs the same check as Enter, so items caught while the collider remains inside are
	/// handed out as well.
	/// </summary>
	void OnTriggerStay(Collider col)
	{
		if (col.gameObject.layer == 11 && TrapInstance != null && TrapInstance.ItemsCount > 0)
		{
			giveLootToPlayer();
		}
	}
	
	void OnTriggerExit(Collider col)
	{
	}
	
	/// <summary>
	/// ServerID is offset by the number of registered traps, so a size of 2 gives 1002. WeightLimit
	/// is set to int.MaxValue.
	/// </summary>
	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		TrapInstance = new Trap(item.ID);
		ItemID = item.ID;
		TrapInstance.ServerID = 1000 + AllTraps.size;
		TrapInstance.WeightLimit = int.MaxValue;
	}
	
	protected override void Awake()
	{
		base.Awake();
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
		AllTraps.Add(this);
	}
	
	protected override void Start()
	{
		base.Start();
		// Load sets bLoaded, so loaded traps skip RegisterSpecialObject.
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Trap);
			bLoaded = true;
		}
	}

	bool bLoaded;
	
	private void OnDestroy()
	{
		AllTraps.Remove(this);
		freeLabel();
	}
	
	/// <summary>
	/// The label appears and disappears with visibility and squared distance. Its text joins the
	/// durability percentage with a green has-items line or a plain no-items line.
	/// </summary>
	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		bool bCanShowLabel = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
		
		if (bCanShowLabel && label == null)
		{
			label = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LabelHeightOffset, UIColors.Instance.Trap3DLabelColor, false);
		}
		else if (!bCanShowLabel && label != null)
		{
			freeLabel();
		}

		if (bCanShowLabel && label != null)
		{
			label.Initialize(CachedTransform.position, LabelHeightOffset);
			string durText = Locale.Instance.Get("UI/Trap/Durability") + " " + TrapInstance.Durability + "%\n";
			string itemsText = string.Empty;
			if (TrapInstance.ItemsCount > 0)
			{
				itemsText = "[" + NGUIText.EncodeColor(Color.green) + "]" + Locale.Instance.Get("UI/Trap/HasItems") + "[-]";
			}
			else
			{
				itemsText = Locale.Instance.Get("UI/Trap/NoItems");
			}

			label.Label.text = durText + itemsText;
		}
	}
	
	public void OnTimeSkipped(float seconds)
	{
		// A false result from the trap's own time skip destroys this object, which removes it from
		// AllTraps through OnDestroy.
		if (TrapInstance != null && !TrapInstance.OnTimeSkipped(seconds))
		{
			Destroy(CachedGameObject);
		}
	}
	
	/// <summary>
	/// The loop stops only when ItemsCount reaches zero, so each pass depends on index 0 leaving
	/// the trap. The aggregation calls bracket the loop so that all pickups produce one set of
	/// messages.
	/// </summary>
	private void giveLootToPlayer()
	{
		UI.StartItemsAggregation();
		while (TrapInstance.ItemsCount > 0)
		{
			Item item = TrapInstance[0];
			int amt = item.Amount;
			UI.RegisterAggregatedItem(item.ID, amt);
			GameClient.player.Inventory.AddItem(item, true);
			FPSPlayer.Instance.OnItemPickup(item, amt, false);
		}
		UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
	}
	
	private void freeLabel()
	{
		if (label != null)
		{
			HUD.Instance.FreeStatic3DLabel(label);
			label = null;
		}
	}
	
	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		
		TrapTrigger trigger = go.GetComponent<TrapTrigger>();
		writer.Write(trigger.PrefabName);
		
		writer.Write(trigger.IsPlacedManually);
		
		trigger.TrapInstance.Save(writer);
	}

	/// <summary>
	/// Reads in Save's order, taking ItemID from the loaded trap data. It sets bLoaded so that
	/// Start skips registration.
	/// </summary>
	public static GameObject Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		
		string prefabName = reader.ReadString();
		TrapTrigger prefab = Resources.Load<TrapTrigger>(prefabName);
		TrapTrigger trigger = (TrapTrigger)Instantiate(prefab);
		
		if (version >= 1)
		{
			trigger.IsPlacedManually = reader.ReadBoolean();
		}
		
		trigger.PrefabName = prefabName;
		trigger.TrapInstance = new Trap();
		trigger.TrapInstance.Load(reader);
		
		trigger.ItemID = trigger.TrapInstance.ItemID;
		trigger.ManualConstructionItemID = -1;
		
		trigger.bLoaded = true;
		
		return trigger.CachedGameObject;
	}
}
