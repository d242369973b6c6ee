/*
 * Describes one item kind by its type and a weight, plus a melee flag that is stored only when the
 * type is WEAPON. WeightComparator orders entries by weight, and Save and Load share a byte layout
 * in which the flag appears only for weapons.
 */
using System;
using System.IO;

[Serializable]
public class ForbiddenItemData : Shared.ISerializable
{
    #region SERIALIZATION

    private byte version = 0;

    #endregion

    public bool IsMeleeWeapon;
    public int Weight;
    public Item.Types ItemType = Item.Types.UNKNOWN;

    public ForbiddenItemData()
    {
    }

    public static int WeightComparator(ForbiddenItemData a, ForbiddenItemData b)
    {
        // No == overload is shown for this class, so this compares references. The same instance
        // gives 0, otherwise entries order by ascending Weight, and equal weights also give 0.
        if (!(a == b))
        {
            if (a.Weight < b.Weight) return -1;
            if (a.Weight > b.Weight) return 1;
        }

        return 0;
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((int)ItemType);
        // The flag is written only for weapons, and Load mirrors that. Loading a non-weapon
        // therefore leaves IsMeleeWeapon at its previous value.
        if (ItemType == Item.Types.WEAPON)
        {
            writer.Write(IsMeleeWeapon);
        }
        writer.Write(Weight);
    }

    public virtual void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        ItemType = (Item.Types)reader.ReadInt32();
        if (ItemType == Item.Types.WEAPON)
        {
            IsMeleeWeapon = reader.ReadBoolean();
        }
        Weight = reader.ReadInt32();
    }
}
