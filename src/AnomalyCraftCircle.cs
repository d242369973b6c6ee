using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// One recipe of an anomaly that crafts: the items thrown into it and the item it gives back, with
/// the chance that it does.
/// </summary>
[System.Serializable]
public class AnomalyCraftCircle : ISerializable
{
	private byte version { get { return 0; } }

	public List<int> IngredientIDs = new List<int>();
	public int ResultID = -1;
	public float Probability = 1f;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(IngredientIDs.Count);
		for (int i = 0; i < IngredientIDs.Count; i++)
			writer.Write(IngredientIDs[i]);
		writer.Write(ResultID);
		writer.Write(Probability);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		IngredientIDs.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			IngredientIDs.Add(reader.ReadInt32());
		ResultID = reader.ReadInt32();
		Probability = reader.ReadSingle();
	}
}
