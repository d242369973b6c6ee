/// <summary>
/// The names of the ItemIDs data set's IDs.
/// </summary>
public class ItemIdentifiers : IdentifiersTable<ItemIdentifiers>
{
	protected override string Folder { get { return StorageNames.ItemIDs; } }
}
