using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain construction. One with an activation time is activated by the player staying inside it
/// for that long, which counts as using its item (for the tasks).
/// </summary>
public class SimpleConstruction : Construction
{
	public float ActivationTime;

	[System.NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;

	[System.NonSerialized]
	[HideInInspector]
	public bool IsActivated;

	public static HashSet<SimpleConstruction> AllSimpleConstructions = new HashSet<SimpleConstruction>();

	private float timeInside;

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	protected override void Start()
	{
		base.Start();
		AllSimpleConstructions.Add(this);
	}

	protected override void Update()
	{
		base.Update();

		if (ActivationTime > 0f && !IsActivated && HasPlayerInside)
		{
			timeInside += Time.deltaTime;
			if (timeInside >= ActivationTime)
			{
				IsActivated = true;
				GameClient.player.tasksManager.OnPlayerUsedItem(ShopsManager.S.GetAnyShopItem(ItemID));
			}
		}
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (col.gameObject.layer == 11)
			HasPlayerInside = true;
	}

	void OnTriggerExit(Collider col)
	{
		// Leaving before the end starts the activation over.
		if (col.gameObject.layer == 11)
		{
			HasPlayerInside = false;
			timeInside = 0f;
		}
	}

	void OnDestroy()
	{
		AllSimpleConstructions.Remove(this);
	}
}
