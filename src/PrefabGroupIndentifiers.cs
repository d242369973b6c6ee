/// <summary>
/// The names of the prefab groups' IDs.
/// </summary>
public class PrefabGroupIndentifiers : IdentifiersTable<PrefabGroupIndentifiers>
{
	protected override string Folder { get { return StorageNames.PrefabGroupIDs; } }
}
