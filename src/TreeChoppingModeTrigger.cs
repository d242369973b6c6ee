/*
 * While a collider on layer 11 is inside this child trigger of a living tree, it equips the axe
 * from the farming-tools slot and remembers the previously selected weapon index. It restores that
 * weapon on exit or on Reset.
 */
using UnityEngine;

public class TreeChoppingModeTrigger : CachedMonoBehaviour
{
	private TreeController owner;
	private bool bTriggered;
	/// <summary>
	/// -1 means there is no weapon to restore.
	/// </summary>
	private int previouslySelectedWeaponIndex = -1;

	public void Reset()
	{
		if (bTriggered)
		{
			restoreSelectedWeapon();
			bTriggered = false;
		}
	}

	void Awake()
	{
		owner = CachedTransform.parent.GetComponent<TreeController>();
	}

	void OnTriggerEnter(Collider collision)
	{
		if (!bTriggered && owner.HP > 0f && collision.gameObject.layer == 11)
		{
			// The cast throws if the slot holds an item that is not a WeaponItem. A missing axe,
			// or a tool of another type, leaves the weapon unchanged.
			WeaponItem axe = (WeaponItem)GameClient.player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.FARMING_TOOLS);
			if (axe == null || axe.WeaponType != WeaponItem.Types.AXE)
			{
				return;
			}
			
			previouslySelectedWeaponIndex = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>().currentWeapon;
			FPSPlayer.Instance.SwitchWeapon(axe, true);
			bTriggered = true;
		}
	}

	void OnTriggerExit(Collider collision)
	{
		if (bTriggered && owner.HP > 0f && collision.gameObject.layer == 11)
		{
			restoreSelectedWeapon();
			bTriggered = false;
		}
	}
	
	private void restoreSelectedWeapon()
	{
		if (previouslySelectedWeaponIndex != -1)
		{
			PlayerWeapons pw = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
			// The restore is skipped if the remembered weapon is already selected.
			if (pw.currentWeapon != previouslySelectedWeaponIndex)
			{
				pw.StartCoroutine(pw.SelectWeapon(previouslySelectedWeaponIndex));
			}
			
			previouslySelectedWeaponIndex = -1;
		}
	}
}
