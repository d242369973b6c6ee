/*
 * One help entry with title and description localization keys and a texture name, written as a
 * version byte and three length-prefixed strings in that order.
 */
using System.IO;
using UnityEngine;
using Shared;

public class HelpSectionData : ISerializable
{
	/// <summary>
	/// Localization key
	/// </summary>
	public string TitleLocalizationKey = string.Empty;

	/// <summary>
	/// Localization key
	/// </summary>
	public string DescriptionLocalizationKey = string.Empty;
	public string TextureName = string.Empty;

	/// <summary>
	/// Never assigned here, so Save writes 0; Load reads the byte but does not branch on it.
	/// </summary>
	byte version;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(TitleLocalizationKey);
		writer.Write(DescriptionLocalizationKey);
		writer.Write(TextureName);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		TitleLocalizationKey = reader.ReadString();
		DescriptionLocalizationKey = reader.ReadString();
		TextureName = reader.ReadString();
	}
}
