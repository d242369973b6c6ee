/*
 * Keeps each started warehouse in a static list, so GetWarehouses can pick them by flat distance
 * from the player. On each update the construction shows a 3D HUD button while the player sees it
 * within reach, and frees the button otherwise. A click opens the inventory on this warehouse's
 * storage at once, or sets a flag that Update retries every frame until the interface is free.
 * Hiding the button drops that flag.
 */
using UnityEngine;

/// <summary>
/// Warehouse construction: a storage the player opens with a button shown when they are near it
/// and can see it.
/// </summary>
public class WarehouseTrigger : Construction
{
	public float ButtonVisibilityDistance = 5f;
	public float ButtonHeightOffset = 1.2f;

	[System.NonSerialized]
	[HideInInspector]
	public ItemsStorage Warehouse;

	public static BetterList<WarehouseTrigger> AllWarehouses = new BetterList<WarehouseTrigger>();

	private ThreeDimensionalButton button;
	private bool bOpenWarehouseWindow;

	/// <summary>
	/// Adds the warehouses between the two squared flat distances from the player (both
	/// inclusive); manually placed ones are left out.
	/// </summary>
	public static void GetWarehouses(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		for (int i = 0; i < AllWarehouses.size; ++i)
		{
			WarehouseTrigger w = AllWarehouses[i];
			if (w.IsPlacedManually)
				continue;

			// The player's height is set to the warehouse's, so only flat distance counts: a
			// player at (0,10,0) and a warehouse at (3,0,4) give 25.
			position.y = w.CachedTransform.position.y;
			float sqrDistance = (position - w.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(w.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.WAREHOUSE, true));
		}
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
		Warehouse = new ItemsStorage();
		// The cast throws unless the item is a WarehouseItem.
		Warehouse.WeightLimit = ((WarehouseItem)item).WeightLimit;
		Warehouse.ExpirationRateMultiplicator = ((WarehouseItem)item).ExpirationRateMultiplicator;
	}

	protected override void Start()
	{
		base.Start();
		AllWarehouses.Add(this);
	}

	protected override void Update()
	{
		base.Update();

		// A request made while the interface was busy is retried each frame.
		if (bOpenWarehouseWindow && canWarehouseWindowBeOpened())
		{
			bOpenWarehouseWindow = false;
			openWarehouseWindow();
		}
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// Squared distances are compared: a radius of 5 allows up to 25.
		bool bCanShowButton = Warehouse != null && IsVisibleByPlayer && sqrDistanceToPlayer <= ButtonVisibilityDistance * ButtonVisibilityDistance;

		if (bCanShowButton && button == null)
		{
			button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, CachedTransform.position, ButtonHeightOffset);
			button.Button.Text = Locale.Instance.Get("UI/Warehouse/Interact");
			button.Button.onClickAction = on3DButtonClick;
		}
		else if (!bCanShowButton && button != null)
		{
			freeButton();
			bOpenWarehouseWindow = false;
		}

		// Moved to the construction's position on every update while it is shown.
		if (button != null)
			button.Initialize(CachedTransform.position, ButtonHeightOffset);
	}

	void OnDestroy()
	{
		AllWarehouses.Remove(this);
		// Frees a shown button so the HUD does not keep one for a gone warehouse.
		freeButton();
	}

	private void on3DButtonClick(UICustomButton clickedButton)
	{
		if (canWarehouseWindowBeOpened())
			openWarehouseWindow();
		else
			bOpenWarehouseWindow = true;
	}

	private bool canWarehouseWindowBeOpened()
	{
		// Refuses while the player is missing or uninitialized, the inventory button has no check
		// action, a window animates or hides another, or a QTE, crafting or placement controller
		// exists.
		if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null || UIWindowsManager.IsAnimating || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || !UIWindowsManager.IsStackEmpty)
			return false;

		return UIWindowsManager.GetOpenedWindow<InventoryWindow>() == null;
	}

	private void openWarehouseWindow()
	{
		// The storage is set before the inventory button is checked, so it is in place when the
		// check runs.
		InventoryWindow.CurrentWarehouse = Warehouse;
		HUD.Instance.InventoryButton.IsChecked = true;
	}

	private void freeButton()
	{
		if (button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}
}
