using System.IO;
using Shared;

/// <summary>
/// A global task (an achievement of a game mode), made from its GlobalTaskDescriptor; its text is
/// the locale key "GlobalTasks/NAME" with the target count put in for {0}.
/// </summary>
public class GlobalTaskData : BaseTaskData, ISerializable
{
	private byte version = 0;

	public int RewardItemID = -1;
	/// <summary>
	/// Above 0, the amount of the reward item given instead of the item's own amount.
	/// </summary>
	public int RewardItemAmountOverride;
	public ItemsStorage RewardsChest;

	public string Description
	{
		get { return string.Format(Locale.Instance.Get("GlobalTasks/" + GlobalTaskIdentifiers.S.GetValue(ID)), TargetObjectsCount); }
	}

	#region SERIALIZATION
	/// <summary>
	/// Only the state is saved; the rest comes again from the descriptor on loading.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		saveProgress(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		loadProgress(reader);
		GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(ID);
		if (descriptor != null)
		{
			descriptor.Describe(this);
		}
	}
	#endregion
}
