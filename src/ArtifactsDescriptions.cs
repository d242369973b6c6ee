using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The artifacts of the game, as a lazy singleton.
/// </summary>
public class ArtifactsDescriptions : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, ArtifactItem> ArtifactsMap = new Dictionary<int, ArtifactItem>();

	#region INSTANCE
	static ArtifactsDescriptions instance = null;

	public static ArtifactsDescriptions S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}

			return instance;
		}
	}

	/// <summary>
	/// Reloads in place when loaded, so existing references to S see the new data.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	static void createInstance()
	{
		instance = new ArtifactsDescriptions();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// A new artifact of this ID (a copy of its description), or null.
	/// </summary>
	public ArtifactItem GetItemByID(int artifactID)
	{
		ArtifactItem artifact;
		return ArtifactsMap.TryGetValue(artifactID, out artifact) ? (ArtifactItem)artifact.Clone() : null;
	}

	/// <summary>
	/// The resource path of the artifact's pickup, or an empty string.
	/// </summary>
	public string GetItemPrefabByID(int artifactID)
	{
		ArtifactItem artifact;
		return ArtifactsMap.TryGetValue(artifactID, out artifact) ? "Pickups/" + artifact.PrefabName : string.Empty;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Artifacts, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ArtifactsMap.Count);
		foreach (KeyValuePair<int, ArtifactItem> pair in ArtifactsMap)
		{
			writer.Write(pair.Value.TypeIndex);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		ArtifactsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ArtifactItem artifact = new ArtifactItem(Item.Types.ARTIFACT, reader.ReadInt32());
			artifact.Load(reader);
			ArtifactsMap[artifact.ID] = artifact;
		}
	}
	#endregion
}
