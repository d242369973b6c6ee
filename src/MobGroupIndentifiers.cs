/// <summary>
/// The names of the mob groups' IDs.
/// </summary>
public class MobGroupIndentifiers : IdentifiersTable<MobGroupIndentifiers>
{
	protected override string Folder { get { return StorageNames.MobGroupIDs; } }
}
