/// <summary>
/// The names of the maps' IDs.
/// </summary>
public class MapIdentifiers : IdentifiersTable<MapIdentifiers>
{
	protected override string Folder { get { return StorageNames.MapIDs; } }
}
