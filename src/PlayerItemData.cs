using UnityEngine;
using System.IO;
using Shared;

/// <summary>
/// 
/// Data unit which indicates a single item for the player's inventory
/// </summary>
public class PlayerItemData : ISerializable
{
	/// <summary>
	/// Stream layout is a version byte, then ItemID and Amount as Int32; the version is read back
	/// but no field depends on it yet.
	/// </summary>
	private byte version = 0;
	
	/// <summary>
	/// ID of the item this unit represents
	/// </summary>
	public int ItemID = -1;
	
	/// <summary>
	/// Amount of items this unit represents
	/// </summary>
	public int Amount = 1;
	
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		// Writing data
		writer.Write(ItemID);		
		writer.Write(Amount);		
	}

	/// <summary>
	/// Reads fields in the exact order Save writes them, so any new field must be appended and
	/// guarded by a version check.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		
		// Reading data
		ItemID = reader.ReadInt32();
		Amount = reader.ReadInt32();					
	}
}
