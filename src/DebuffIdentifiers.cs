/// <summary>
/// Names of the IDs of the debuffs.
/// </summary>
public class DebuffIdentifiers : IdentifiersTable<DebuffIdentifiers>
{
	protected override string Folder { get { return StorageNames.DebuffIDs; } }
}
