/*
 * Holds a character's base stats, max health, skill point cost and per-damage-type modifiers, and
 * saves or loads them as binary in one fixed field order that Save and Load must keep matching.
 */
using System.Collections.Generic;
using System.IO;
using Debuffs;
using UnityEngine;
using Shared;

public class CharacterDescription : ISerializable
{
    public int ID = -1;

    public float Strength = 10;
    public float Vitality = 10;
    public float Stamina = 10;

    public float MaxHealth = 10;

    public int CostInSkillPoints = 0;

    /// <summary>
    /// DamageTypes and DamageMods are parallel lists: entry i of each forms one pair.
    /// </summary>
    public List<DamageType> DamageTypes = new List<DamageType>();
    public List<float> DamageMods = new List<float>();

    public void Save(BinaryWriter writer)
    {
        writer.Write(CostInSkillPoints);

        writer.Write(Strength);
        writer.Write(Vitality);
        writer.Write(Stamina);

        writer.Write(MaxHealth);

        // Save takes the count from DamageTypes and indexes DamageMods with it, so DamageMods must
        // be at least as long.
        int count = DamageTypes.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            writer.Write((byte) DamageTypes[i]);
            writer.Write(DamageMods[i]);
        }
    }

    public void Load(BinaryReader reader)
    {
        CostInSkillPoints = reader.ReadInt32();

        Strength = reader.ReadSingle();
        Vitality = reader.ReadSingle();
        Stamina = reader.ReadSingle();

        MaxHealth = reader.ReadSingle();

        // Load adds to the existing lists and does not replace them.
        int mcount = reader.ReadInt32();
        for (int j = 0; j < mcount; j++)
        {
            DamageTypes.Add((DamageType) reader.ReadByte());
            DamageMods.Add(reader.ReadSingle());
        }
    }
}
