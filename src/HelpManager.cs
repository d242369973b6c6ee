/*
 * Lazily loads a list of help sections from updatable data (folder Help, file Data) into one
 * shared instance. It writes them back as a version byte, a count and each section.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

public class HelpManager : ISerializable
{
	private const string HELP_FOLDER = "Help";
	private const string GENERAL_SETTINGS_FILE = "Data";

	/// <summary>
	/// Never assigned here, so Save writes 0.
	/// </summary>
	byte version;
	public List<HelpSectionData> HelpSections = new List<HelpSectionData>();

	#region HELP MANAGER INSTANCE
	static HelpManager instance = null;

	public static HelpManager S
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
	/// Reloads into the existing instance, whose Load clears the list first, or creates and loads
	/// one when none exists yet.
	/// </summary>
	public static void Reload()
	{
		if(instance != null)
        {
			instance.LoadData();
        }
        else
        {
			createInstance();
        }
	}

	/// <summary>
	/// Checking this does not create the instance, unlike reading S.
	/// </summary>
	public static bool IsInitialized { get { return instance != null; } }

	static void createInstance()
	{
		instance = new HelpManager();
		instance.LoadData();
	}
	#endregion

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(HELP_FOLDER, GENERAL_SETTINGS_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(HelpSections.Count);
		for(int index=0; index < HelpSections.Count; index++)
        {
			HelpSections[index].Save(writer);
        }
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		HelpSections.Clear();
		int helpSectionsCount = reader.ReadInt32();
		for(int index=0; index < helpSectionsCount; index++)
        {
			HelpSectionData data = new HelpSectionData();
			data.Load(reader);
			HelpSections.Add(data);
        }
	}
	#endregion
}
