using System.IO;
using Shared;

/// <summary>
/// A learnable skill: one rank of a group, bought with skill points, that boosts one of the
/// player's characteristics by BoostPercent. A rank is locked until the rank below it is learned.
/// </summary>
public class Skill : ISerializable
{
	public enum Groups
	{
		STRENGTH,
		VITALITY,
		HEALTH,
		CRAFT_MASTERY,
		WEAPON_DAMAGE,
		STEALTH,
		MORALE,
		MEDICINE,
		BIO_PROTECTION,
		CHEMICAL_PROTECTION,
		POISON_PROTECTION,
		ELECTRICAL_PROTECTION,
		PSI_PROTECTION,
		RADIATION_PROTECTION,
		THERMAL_PROTECTION,
	}

	private byte version = 0;

	public int ID = -1;
	public Groups Group;
	public int Rank = 1;
	public float BoostPercent;
	public int SkillPointsCost;
	public string IconName = string.Empty;

	public Skill(Groups group)
	{
		Group = group;
	}

	/// <summary>
	/// The group and rank, as "STRENGTH_2".
	/// </summary>
	public string GetShortName()
	{
		return Group + "_" + Rank;
	}

	public bool IsLocked(Player player)
	{
		foreach (Skill skill in PlayerSkills.S.SkillsList)
		{
			if (skill.Group == Group && skill.Rank == Rank - 1 && !GlobalPlayerData.S.IsSkillLearned(skill.ID))
			{
				return true;
			}
		}
		return false;
	}

	public void ApplySkill(Player player)
	{
		ApplySkill(player.PlayerData);
	}

	public void ApplySkill(PlayerData data)
	{
		PlayerData.BoostFactors boosts = data.Boosts;
		float gain = 1f + BoostPercent / 100f;
		float loss = 1f - BoostPercent / 100f;
		switch (Group)
		{
			case Groups.STRENGTH: data.StrengthValue *= gain; break;
			case Groups.VITALITY: data.VitalityValue *= gain; break;
			case Groups.HEALTH: data.MaxHealth *= gain; break;
			case Groups.CRAFT_MASTERY: boosts.CraftMasteryFactor *= gain; break;
			case Groups.WEAPON_DAMAGE: boosts.WeaponDamageFactor *= gain; break;
			case Groups.STEALTH: boosts.MovementNoiseFactor *= loss; break;
			case Groups.MORALE: boosts.MoraleDecreaseSpeedFactor *= gain; break;
			case Groups.MEDICINE: boosts.HealingMedicineEfficiencyFactor *= gain; break;
			case Groups.BIO_PROTECTION: boosts.BioProtectionFactor *= loss; break;
			case Groups.CHEMICAL_PROTECTION: boosts.ChemicalProtectionFactor *= loss; break;
			case Groups.POISON_PROTECTION: boosts.PoisonDamageFactor *= loss; break;
			case Groups.ELECTRICAL_PROTECTION: boosts.ElectricalProtectionFactor *= loss; break;
			case Groups.PSI_PROTECTION: boosts.PsiProtectionFactor *= loss; break;
			case Groups.RADIATION_PROTECTION: boosts.RadiationProtectionFactor *= loss; break;
			case Groups.THERMAL_PROTECTION: boosts.ThermalProtectionFactor *= loss; break;
		}
	}

	/// <summary>
	/// The group is not written here: PlayerSkills writes it first to pick the skill's class.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(Rank);
		writer.Write(BoostPercent);
		writer.Write(SkillPointsCost);
		writer.Write(IconName);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Rank = reader.ReadInt32();
		BoostPercent = reader.ReadSingle();
		SkillPointsCost = reader.ReadInt32();
		IconName = reader.ReadString();
	}
}
