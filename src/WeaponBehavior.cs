using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weapon model the player can hold: the fists (unarmed), a melee weapon (a swing hits after
/// meleeSwingDelay) or a firearm (a clip of bulletsPerClip, reloaded from its Ammo item). It
/// shows the WeaponItem with its WeaponID the player has; a hit hurts mobs, chops and breaks what
/// it meets, wears the weapon and makes noise.
/// </summary>
public class WeaponBehavior : CachedMonoBehaviour
{
	/// <summary>
	/// While set (throwing, crafting, placing) the weapons cannot be used.
	/// </summary>
	public static bool HideWeapon;

	public int WeaponID = -1;
	public int AmmoID = -1;
	public bool unarmed;
	public float meleeSwingDelay;
	public float damage = 10f;
	public float range = 2.5f;
	public float fireRate = 0.5f;
	public int bulletsPerClip;
	public int bulletsToReload;
	public float reloadTime = 2f;
	public bool showAimingCrosshair = true;
	public float recoil = 2f;
	public LayerMask hitMask = ~(1 << 11 | 1 << 2);
	public float noiseRange = 10f;
	public float noiseAgression = 10f;
	public float noiseMemoryTime = 10f;

	[HideInInspector]
	public int weaponNumber;
	[HideInInspector]
	public WeaponItem WeaponItem;
	[HideInInspector]
	public Item Ammo;
	[HideInInspector]
	public int bulletsLeft;
	[HideInInspector]
	public float reloadLastStartTime = -100f;
	[HideInInspector]
	public float reloadLastTime;

	private FishingRod fishingRod;
	private Ironsights ironsights;
	private float nextFireTime;
	private bool reloading;

	void Awake()
	{
		fishingRod = GetComponent<FishingRod>();
	}

	void Start()
	{
		ironsights = FPSPlayer.Instance.GetComponent<Ironsights>();
	}

	/// <summary>
	/// Putting the weapon away cancels its reload.
	/// </summary>
	void OnDisable()
	{
		if (reloading)
		{
			reloading = false;
			ironsights.reloading = false;
		}
	}

	void Update()
	{
		FPSPlayer player = FPSPlayer.Instance;
		if (HideWeapon || player == null || player.IsDead || player.IsKnockedDown || player.QTEMode || player.AreWeaponsBlocked)
		{
			return;
		}
		if (player.Reload || Input.GetKeyDown(player.reload))
		{
			player.Reload = false;
			StartCoroutine(reload(player));
		}
		bool fire = player.Fire || Input.GetKey(player.fire);
		player.Fire = false;
		if (fire && !reloading && Time.time >= nextFireTime)
		{
			nextFireTime = Time.time + fireRate;
			attack(player);
		}
	}

	/// <summary>
	/// Finds the ammunition this weapon takes in the player's inventory.
	/// </summary>
	public void UpdateAmmo()
	{
		List<Item> items = AmmoID >= 0 ? GameClient.player.Inventory.GetItemsByID(AmmoID) : null;
		Ammo = items != null && items.Count > 0 ? items[0] : null;
	}

	private void attack(FPSPlayer player)
	{
		if (WeaponItem != null && WeaponItem.IsBroken)
		{
			return;
		}
		if (fishingRod != null)
		{
			fishingRod.Use();
			return;
		}
		if (unarmed || meleeSwingDelay > 0f)
		{
			StartCoroutine(swing(player));
			return;
		}
		if (bulletsLeft <= 0)
		{
			StartCoroutine(reload(player));
			return;
		}
		bulletsLeft--;
		hit(player);
		player.Kick(recoil, Random.Range(-recoil, recoil) * 0.5f, 0.5f);
		if (HUD.Instance != null)
		{
			HUD.Instance.FireButton.UpdateAmmo();
		}
	}

	private IEnumerator swing(FPSPlayer player)
	{
		yield return new WaitForSeconds(meleeSwingDelay);
		hit(player);
	}

	private IEnumerator reload(FPSPlayer player)
	{
		UpdateAmmo();
		if (reloading || unarmed || meleeSwingDelay > 0f || Ammo == null || bulletsLeft >= bulletsPerClip)
		{
			yield break;
		}
		reloading = true;
		ironsights.reloading = true;
		reloadLastStartTime = Time.time;
		reloadLastTime = reloadTime;
		yield return new WaitForSeconds(reloadTime);
		reloading = false;
		ironsights.reloading = false;
		int amount = Mathf.Min(bulletsToReload, bulletsPerClip - bulletsLeft, Ammo.Amount);
		Ammo.Amount -= amount;
		bulletsLeft += amount;
		UpdateAmmo();
		if (HUD.Instance != null)
		{
			HUD.Instance.FireButton.UpdateAmmo();
		}
	}

	/// <summary>
	/// Casts the attack from the camera and applies it to what it meets first.
	/// </summary>
	private void hit(FPSPlayer player)
	{
		AI.OnHeardSound(new HeardSoundData(noiseRange, player.CachedTransform.position, noiseMemoryTime, noiseAgression, false));

		Transform view = player.mainCamTransform;
		RaycastHit hitInfo;
		if (!Physics.Raycast(view.position, view.forward, out hitInfo, range, hitMask.value))
		{
			return;
		}
		GameObject target = hitInfo.collider.gameObject;
		float amount = damage * GameClient.player.PlayerData.Boosts.WeaponDamageFactor;
		WeaponItem.Types weaponType = WeaponItem != null ? WeaponItem.WeaponType : WeaponItem.Types.NONE;
		float wear = 1f;

		CharacterDamage character = target.GetComponent<CharacterDamage>();
		EntityController entity = target.GetComponent<EntityController>();
		BreakableObject breakable = target.GetComponent<BreakableObject>();
		ExplosiveObject explosive = target.GetComponent<ExplosiveObject>();
		if (character != null)
		{
			character.ApplyDamage(amount, view.forward, player.CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, true);
		}
		else if (entity != null)
		{
			EntityController.RegisterHit(entity.Type, weaponType);
			amount *= entity.GetDamageMultiplier(weaponType);
			wear = entity.GetDurabilityModifier(weaponType);
			TreeController tree = entity as TreeController;
			FarmingController farming = entity as FarmingController;
			if (tree != null)
			{
				tree.ApplyDamage(amount, view.forward);
			}
			else if (farming != null)
			{
				farming.OnHit();
				farming.ApplyDamage(amount);
			}
		}
		else if (breakable != null)
		{
			breakable.ApplyDamage(amount);
		}
		else if (explosive != null)
		{
			explosive.ApplyDamage(amount);
		}
		else
		{
			return;
		}

		if (WeaponItem != null)
		{
			WeaponItem.Durability -= WeaponItem.DurabilityPerAttack * wear;
		}
	}
}
