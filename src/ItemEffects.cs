using System.Collections.Generic;
using System.IO;
using Debuffs;

/// <summary>
/// What a consumable item does to whoever uses it: its debuffs and buffs, kept as debuff
/// parameters and made into debuffs when applied.
/// </summary>
public class ItemEffects
{
	public List<AllDebuffCurvyParameters> Parameters = new List<AllDebuffCurvyParameters>();
	private List<BaseDebuff> debuffsList = null;

	/// <summary>
	/// One debuff of each effect, for reading what the item does.
	/// </summary>
	public List<BaseDebuff> DebuffsList
	{
		get
		{
			if (debuffsList == null)
				debuffsList = createDebuffs();
			return debuffsList;
		}
	}

	/// <summary>
	/// Item effects are taken at full strength (curve position 0, where an anomaly's are strongest).
	/// </summary>
	private List<BaseDebuff> createDebuffs()
	{
		List<BaseDebuff> debuffs = new List<BaseDebuff>();
		for (int index = 0; index < Parameters.Count; index++)
		{
			AllDebuffParameters parameters = Parameters[index].ToParameters(0f);
			BaseDebuff debuff = DebuffsFactory.GetDebuffByType(parameters.type);
			debuff.FromParams(parameters);
			debuffs.Add(debuff);
		}
		return debuffs;
	}

	/// <summary>
	/// Applies new debuffs of every effect to the player.
	/// </summary>
	public void ApplyToPlayer()
	{
		List<BaseDebuff> debuffs = createDebuffs();
		for (int index = 0; index < debuffs.Count; index++)
			GameClient.player.PlayerData.ApplyDebuff(debuffs[index]);
	}

	public void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
	{
		for (int index = 0; index < DebuffsList.Count; index++)
			DebuffsList[index].GetCharacteristics(ref characteristicsList);
	}

	public ItemEffects Clone()
	{
		ItemEffects effects = new ItemEffects();
		effects.Parameters.AddRange(Parameters);
		return effects;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(Parameters.Count);
		for (int index = 0; index < Parameters.Count; index++)
			BaseDebuff.SaveCurvyDebuffToFile(Parameters[index], writer);
	}

	public void Load(BinaryReader reader)
	{
		Parameters.Clear();
		debuffsList = null;
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			AllDebuffCurvyParameters parameters = new AllDebuffCurvyParameters();
			BaseDebuff.LoadCurvyDebuffFromFile(reader, parameters);
			Parameters.Add(parameters);
		}
	}
}
