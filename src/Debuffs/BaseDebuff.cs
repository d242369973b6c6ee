using System.IO;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// An effect on the player or a creature, held by its DebuffsController. The base effect acts
	/// once when applied (OnApply answers false); TimeDependentDebuff stays and ticks.
	/// </summary>
	public abstract class BaseDebuff
	{
		public DebuffType type = DebuffType.NONE;
		public DamageType damageType = DamageType.NOTYPE;
		/// <summary>
		/// True for a helpful effect (healing, morale or satiation gain, cure).
		/// </summary>
		public bool isBuff;
		/// <summary>
		/// Chance from 0 to 1 that the debuff lands; its applier rolls it.
		/// </summary>
		public float Probability = 1f;
		public DebuffSource source = DebuffSource.NONE;
		public GameObject sourceObj;
		/// <summary>
		/// The death reason charged when the effect kills.
		/// </summary>
		public DeathReason DRSource = DeathReason.UNKNOWN;
		/// <summary>
		/// An internal effect (radiation tracking, overweight, blackout): not shown, not cancelled,
		/// and a new one replaces the old one of its class.
		/// </summary>
		public bool IsIsolated;

		protected DebuffsController owner;

		public bool IsHidden
		{
			get { return IsIsolated; }
		}

		/// <summary>
		/// One code per type, buffs apart from debuffs: the HUD shows one button per code.
		/// </summary>
		public int GetTypeCode()
		{
			return (int)type * 2 + (isBuff ? 1 : 0);
		}

		public virtual void FromParams(AllDebuffParameters parameters)
		{
			damageType = parameters.DamageType;
			Probability = parameters.Probability;
		}

		/// <summary>
		/// Called when the debuff lands on a controller; false means it acted once and is not kept.
		/// </summary>
		public virtual bool OnApply(DebuffsController controller)
		{
			owner = controller;
			return false;
		}

		/// <summary>
		/// Runs each frame while held; false ends the debuff.
		/// </summary>
		public virtual bool Tick()
		{
			return false;
		}

		/// <summary>
		/// Called once when the controller drops the debuff.
		/// </summary>
		public virtual void OnRemove()
		{
		}

		/// <summary>
		/// Ends the debuff and takes it off the player.
		/// </summary>
		public void Clear(PlayerData data)
		{
			data.myDebuffsController.Remove(this);
		}

		public void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristics)
		{
			ItemCharacteristic characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type);
			float amount = MainAmount;
			characteristic.Value = amount != 0f ? Mathf.RoundToInt(amount).ToString() : string.Empty;
			characteristics.Add(characteristic);
		}

		/// <summary>
		/// The amount shown beside the debuff's name.
		/// </summary>
		protected virtual float MainAmount
		{
			get { return 0f; }
		}

		public static void SaveCurvyDebuffToFile(AllDebuffCurvyParameters parameters, BinaryWriter writer)
		{
			parameters.Save(writer);
		}

		public static void LoadCurvyDebuffFromFile(BinaryReader reader, AllDebuffCurvyParameters parameters)
		{
			parameters.Load(reader);
		}
	}
}
