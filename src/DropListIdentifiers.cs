/// <summary>
/// The names of the DropListIDs data set's IDs.
/// </summary>
public class DropListIdentifiers : IdentifiersTable<DropListIdentifiers>
{
	protected override string Folder { get { return StorageNames.DropListIDs; } }
}
