using System.IO;
using Shared;

namespace Anomalies
{
	/// <summary>
	/// An item an anomaly reacts to: the item's ID, and whether the ID is an artifact's (artifact
	/// and shop IDs are counted apart). Equal reactions are one key.
	/// </summary>
	public class ItemReaction : ISerializable
	{
		protected byte version { get { return 0; } }
		public int ItemID = -1;
		public bool IsArtifact;

		public override bool Equals(object obj)
		{
			ItemReaction other = obj as ItemReaction;
			return other != null && other.ItemID == ItemID && other.IsArtifact == IsArtifact;
		}

		public override int GetHashCode()
		{
			return IsArtifact ? ~ItemID : ItemID;
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(ItemID);
			writer.Write(IsArtifact);
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();
			ItemID = reader.ReadInt32();
			IsArtifact = reader.ReadBoolean();
		}
	}
}
