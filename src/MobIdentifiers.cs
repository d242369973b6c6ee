/// <summary>
/// The names of the mobs' IDs.
/// </summary>
public class MobIdentifiers : IdentifiersTable<MobIdentifiers>
{
	protected override string Folder { get { return StorageNames.MobIDs; } }
}
