/// <summary>
/// The names of the NPCs' IDs.
/// </summary>
public class NPCIdentifiers : IdentifiersTable<NPCIdentifiers>
{
	protected override string Folder { get { return StorageNames.NPCIDs; } }
}
