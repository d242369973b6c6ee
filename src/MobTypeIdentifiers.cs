/// <summary>
/// The names of the mob types' IDs.
/// </summary>
public class MobTypeIdentifiers : IdentifiersTable<MobTypeIdentifiers>
{
	protected override string Folder { get { return StorageNames.MobTypeIDs; } }
}
