/// <summary>
/// The names of the level targets' IDs.
/// </summary>
public class LevelTargetsIdentifiers : IdentifiersTable<LevelTargetsIdentifiers>
{
	protected override string Folder { get { return StorageNames.LevelTargetsIDs; } }
}
