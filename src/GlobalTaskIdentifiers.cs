/// <summary>
/// The names of the global tasks' IDs.
/// </summary>
public class GlobalTaskIdentifiers : IdentifiersTable<GlobalTaskIdentifiers>
{
	protected override string Folder { get { return StorageNames.GlobalTaskIDs; } }
}
