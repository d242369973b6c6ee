using System.IO;
using Shared;

/// <summary>
/// A challenge of the playthrough, made from its ChallengeTaskDescriptor; its rewards are given
/// through Player.ReportCompletedChallengeTask.
/// </summary>
public class ChallengeTaskData : BaseTaskData, ISerializable
{
	private byte version = 0;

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
		ChallengeTaskDescriptor descriptor = ChallengeTasksSettings.S.GetDescriptor(ID);
		if (descriptor != null)
		{
			descriptor.Describe(this);
		}
	}
	#endregion
}
