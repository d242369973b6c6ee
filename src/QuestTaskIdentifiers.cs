/// <summary>
/// The names of the quest tasks' IDs.
/// </summary>
public class QuestTaskIdentifiers : IdentifiersTable<QuestTaskIdentifiers>
{
	protected override string Folder { get { return StorageNames.QuestTaskIDs; } }
}
