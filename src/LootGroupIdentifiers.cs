/// <summary>
/// The names of the LootGroupIDs data set's IDs.
/// </summary>
public class LootGroupIdentifiers : IdentifiersTable<LootGroupIdentifiers>
{
	protected override string Folder { get { return StorageNames.LootGroupIDs; } }
}
