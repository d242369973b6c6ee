/// <summary>
/// The names of the ItemPropertyIDs data set's IDs.
/// </summary>
public class ItemPropertyIdentifiers : IdentifiersTable<ItemPropertyIdentifiers>
{
	protected override string Folder { get { return StorageNames.ItemPropertyIDs; } }
}
