/// <summary>
/// Names of the IDs of the playable characters.
/// </summary>
public class CharactersIdentifiers : IdentifiersTable<CharactersIdentifiers>
{
	protected override string Folder { get { return StorageNames.CharacterIDs; } }
}
