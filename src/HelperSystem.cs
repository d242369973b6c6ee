using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The helper: its messages, loaded from updatable data and held as a lazy singleton. FPSPlayer
/// ticks it every UpdateDelay seconds; each tick queues the unshown messages whose conditions are
/// met and shows the first one when the HUD is free, logging it.
/// </summary>
public class HelperSystem : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	/// <summary>
	/// Seconds between two ticks.
	/// </summary>
	public float UpdateDelay = 1f;
	public List<Helper> Messages = new List<Helper>();
	private List<Helper> queue = new List<Helper>();

	#region INSTANCE
	static HelperSystem instance = null;

	public static HelperSystem S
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
	/// Reloads in place when loaded, so existing references to S see the new messages.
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
		instance = new HelperSystem();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// Messages waiting to be shown.
	/// </summary>
	public int QueuedMessagesCount
	{
		get { return queue.Count; }
	}

	public void Tick()
	{
		HelperState state = FPSPlayer.Instance.HelperState;
		Player player = GameClient.player;
		queue.Clear();
		for (int index = 0; index < Messages.Count; index++)
		{
			Helper message = Messages[index];
			if (!state.ShownMessageIDs.Contains(message.ID) &&
				(message.AreaID < 0 || HelperAreaTrigger.HasPlayerEnteredArea(message.AreaID)) &&
				(message.LinkedQuestID < 0 || player.tasksManager.IsQuestTaskActive(message.LinkedQuestID)) &&
				player.PlayerData.Day >= message.MinDay && state.DeathsCount >= message.MinDeathsCount)
			{
				queue.Add(message);
			}
		}

		if (queue.Count == 0 || HUD.Instance == null || HUD.Instance.IsInfoMessageBeingShown() || UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null)
		{
			return;
		}
		Helper shown = queue[0];
		queue.RemoveAt(0);
		state.ShownMessageIDs.Add(shown.ID);
		string text = Locale.Instance.Get(shown.LocalizationKey).Replace("\\n", "\n");
		if (shown.IsBlocking)
		{
			UI.ShowSimpleInfoBox(text, shown.MessageType, UIInfoBox.BackgroundTypes.DEFAULT);
		}
		else
		{
			HUD.Instance.ShowInfoMessage(text, shown.Duration);
		}
		player.PlayerData.RegisterLogEntry(shown.MessageType, LogEntry.EntryTypes.HELPER_MESSAGE, shown.LocalizationKey);
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.HelperData, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(UpdateDelay);
		writer.Write(Messages.Count);
		for (int index = 0; index < Messages.Count; index++)
		{
			Messages[index].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		UpdateDelay = reader.ReadSingle();

		// Cleared before reading so a reload replaces the messages instead of appending.
		Messages.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			Helper message = new Helper();
			message.Load(reader);
			Messages.Add(message);
		}
	}
	#endregion
}
