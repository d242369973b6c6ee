using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's weapon models (weaponOrder; 0 is the fists) and which one is out. Each model shows
/// the player's weapon item with its ID; the one out follows the weapon the inventory slots select.
/// </summary>
public class PlayerWeapons : CachedMonoBehaviour
{
	public WeaponBehavior[] weaponOrder = new WeaponBehavior[0];
	public int currentWeapon;
	public float switchTime = 0.3f;

	private bool switching;

	void Awake()
	{
		if (weaponOrder.Length == 0)
		{
			weaponOrder = GetComponentsInChildren<WeaponBehavior>(true);
		}
		for (int i = 0; i < weaponOrder.Length; i++)
		{
			weaponOrder[i].weaponNumber = i;
			weaponOrder[i].CachedGameObject.SetActive(i == currentWeapon);
		}
		FindObjectOfType<FPSPlayer>().weaponObj = CachedGameObject;
	}

	void Start()
	{
		InventorySlots slots = GameClient.player.InventorySlots;
		slots.onWeaponIndexChanged += onWeaponIndexChanged;
		slots.onSlotChanged += onSlotChanged;
		SynchronizeWeapons(true);
	}

	void OnDestroy()
	{
		if (GameClient.HasPlayer)
		{
			InventorySlots slots = GameClient.player.InventorySlots;
			slots.onWeaponIndexChanged -= onWeaponIndexChanged;
			slots.onSlotChanged -= onSlotChanged;
		}
	}

	private void onWeaponIndexChanged()
	{
		SynchronizeWeapons(true);
	}

	private void onSlotChanged(int slotID, Item oldItem, Item newItem)
	{
		SynchronizeWeapons(true);
	}

	/// <summary>
	/// Puts the current weapon away and, after switchTime, takes out weaponOrder[index].
	/// </summary>
	public IEnumerator SelectWeapon(int index)
	{
		if (switching || index == currentWeapon || index < 0 || index >= weaponOrder.Length)
		{
			yield break;
		}
		switching = true;
		weaponOrder[currentWeapon].CachedGameObject.SetActive(false);
		yield return new WaitForSeconds(switchTime);
		currentWeapon = index;
		weaponOrder[currentWeapon].CachedGameObject.SetActive(true);
		switching = false;
	}

	/// <summary>
	/// Gives each model the player's weapon item of its ID (the selected one first) and its
	/// ammunition; with bSelect the model of the selected weapon is taken out.
	/// </summary>
	public void SynchronizeWeapons(bool bSelect)
	{
		Player player = GameClient.player;
		WeaponItem selected = player.InventorySlots.GetWeapon(player.InventorySlots.GetWeaponIndex());
		int selectedIndex = 0;
		for (int i = 1; i < weaponOrder.Length; i++)
		{
			WeaponBehavior weapon = weaponOrder[i];
			if (selected != null && selected.ID == weapon.WeaponID)
			{
				weapon.WeaponItem = selected;
				selectedIndex = i;
			}
			else
			{
				List<Item> items = player.Inventory.GetItemsByID(weapon.WeaponID);
				weapon.WeaponItem = items != null && items.Count > 0 ? (WeaponItem)items[0] : null;
			}
			weapon.UpdateAmmo();
		}
		if (bSelect && selectedIndex != currentWeapon)
		{
			StartCoroutine(SelectWeapon(selectedIndex));
		}
	}

	/// <summary>
	/// Empties every model and takes the fists out at once.
	/// </summary>
	public void ResetWeapons()
	{
		StopAllCoroutines();
		switching = false;
		for (int i = 0; i < weaponOrder.Length; i++)
		{
			weaponOrder[i].WeaponItem = null;
			weaponOrder[i].Ammo = null;
			weaponOrder[i].bulletsLeft = 0;
			weaponOrder[i].CachedGameObject.SetActive(i == 0);
		}
		currentWeapon = 0;
	}
}
