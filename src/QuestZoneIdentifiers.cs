/// <summary>
/// The names of the quest zones' IDs.
/// </summary>
public class QuestZoneIdentifiers : IdentifiersTable<QuestZoneIdentifiers>
{
	protected override string Folder { get { return StorageNames.QuestZoneIDs; } }
}
