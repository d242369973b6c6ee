/// <summary>
/// The names of the spawn zones' IDs.
/// </summary>
public class SpawnZoneIdentifiers : IdentifiersTable<SpawnZoneIdentifiers>
{
	protected override string Folder { get { return StorageNames.SpawnZoneIDs; } }
}
