/// <summary>
/// The names of the helper areas' IDs.
/// </summary>
public class HelperAreasIdentifiers : IdentifiersTable<HelperAreasIdentifiers>
{
	protected override string Folder { get { return StorageNames.HelperAreasIDs; } }
}
