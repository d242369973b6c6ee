using UnityEngine;

/// <summary>
/// A weapon button on the HUD: the weapon's icon (tinted when broken) and, when ShowBulletsCount,
/// the rounds of its ammunition left.
/// </summary>
public class UIWeaponButton : UICustomButton
{
	public bool ShowBulletsCount;

	private WeaponItem currentWeapon;
	private bool bBroken;

	public WeaponItem CurrentWeapon
	{
		get
		{
			return currentWeapon;
		}
		set
		{
			currentWeapon = value;
			DynamicIcon = currentWeapon != null ? currentWeapon.IconName : null;
		}
	}

	public bool IsBroken
	{
		get
		{
			return bBroken;
		}
		set
		{
			bBroken = value;
			Icon.color = bBroken ? UIColors.Instance.BrokenItemColor : Color.white;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		DynamicIconSubFolder = "Items";
	}

	/// <summary>Shows the ammunition left for the current weapon (nothing without one or when not asked to).</summary>
	public void UpdateAmmo()
	{
		Item ammo = null;
		if (ShowBulletsCount && currentWeapon != null && FPSPlayer.Instance != null)
		{
			WeaponBehavior weaponBehavior = FPSPlayer.Instance.FindWeapon(currentWeapon);
			ammo = weaponBehavior != null ? weaponBehavior.Ammo : null;
		}
		Text = ammo != null ? ammo.Amount.ToString() : string.Empty;
	}
}
