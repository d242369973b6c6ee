using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A throwable weapon; the HUD offers throwables by Priority (lower first).
/// </summary>
[Serializable]
public class ThrowableItem : Item
{
	private byte innerVersion = 0;

	public int Priority = 0;
	/// <summary>A thrown object's hit damage (a random value between the two).</summary>
	public float MinDamage;
	public float MaxDamage;
	/// <summary>A thrown grenade's blast.</summary>
	public float ExplosionRadius;
	public float ExplosionDamage;
	/// <summary>How far ahead the throw lands when the player aims at nothing nearer.</summary>
	public float Range = 15f;

	public ThrowableItem():base()
	{
	}

	public ThrowableItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		ThrowableItem newItem = new ThrowableItem();

		newItem.Priority = Priority;
		newItem.MinDamage = MinDamage;
		newItem.MaxDamage = MaxDamage;
		newItem.ExplosionRadius = ExplosionRadius;
		newItem.ExplosionDamage = ExplosionDamage;
		newItem.Range = Range;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Throws one: the item's thrown object leaves the player's view for where the player aims
	/// (what the view's ray meets within Range, else the point at Range).
	/// </summary>
	public override bool Use()
	{
		FPSPlayer fpsPlayer = FPSPlayer.Instance;
		if (fpsPlayer == null)
		{
			return false;
		}

		Transform view = fpsPlayer.mainCamTransform;
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabName), view.position, view.rotation);
		Throwable throwable = go.GetComponent<Throwable>();
		go.transform.position = view.position + view.rotation * throwable.ThrowOffset;

		RaycastHit hit;
		throwable.ShouldCheck = true;
		throwable.TargetPosition = Physics.Raycast(view.position, view.forward, out hit, Range, throwable.CollisionMask.value) ? hit.point : view.position + view.forward * Range;
		throwable.ItemID = ID;
		throwable.MinDamage = MinDamage;
		throwable.MaxDamage = MaxDamage;
		throwable.ExplosionRadius = ExplosionRadius;
		throwable.ExplosionDamage = ExplosionDamage;
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(Priority);
		writer.Write(MinDamage);
		writer.Write(MaxDamage);
		writer.Write(ExplosionRadius);
		writer.Write(ExplosionDamage);
		writer.Write(Range);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		Priority = reader.ReadInt32();
		MinDamage = reader.ReadSingle();
		MaxDamage = reader.ReadSingle();
		ExplosionRadius = reader.ReadSingle();
		ExplosionDamage = reader.ReadSingle();
		Range = reader.ReadSingle();
	}
}
