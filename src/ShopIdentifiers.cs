/// <summary>
/// The names of the ShopIDs data set's IDs.
/// </summary>
public class ShopIdentifiers : IdentifiersTable<ShopIdentifiers>
{
	protected override string Folder { get { return StorageNames.ShopIDs; } }
}
