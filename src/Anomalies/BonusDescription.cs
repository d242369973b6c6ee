/*
 * Holds one bonus entry (type, id, chance) and serializes it as a version byte, a type byte, an
 * Int32 and a float; LoadObsolete reads the same three fields from data that has no leading
 * version byte.
 */
using System.IO;
using Shared;

namespace Anomalies
{
    public class BonusDescription : ISerializable
    {
        protected byte version { get { return 0; } }
        public BonusType type = BonusType.NOTHING;
        public int id = -1;
        public float chance = 0f;

        public void Save(BinaryWriter writer)
        {
            writer.Write(version);
            writer.Write((byte)type);
            writer.Write(id);
            writer.Write(chance);
        }

        public void Load(BinaryReader reader)
        {
            var loadedVersion = reader.ReadByte();
            // The type travels as a single byte, so BonusType values above 255 would not
            // round-trip.
            type = (BonusType)reader.ReadByte();
            id = reader.ReadInt32();
            chance = reader.ReadSingle();
        }

        public void LoadObsolete(BinaryReader reader)
        {
            type = (BonusType)reader.ReadByte();
            id = reader.ReadInt32();
            chance = reader.ReadSingle();
        }
    }
}
