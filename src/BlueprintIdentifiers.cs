/// <summary>
/// The names of the BlueprintIDs data set's IDs.
/// </summary>
public class BlueprintIdentifiers : IdentifiersTable<BlueprintIdentifiers>
{
	protected override string Folder { get { return StorageNames.BlueprintIDs; } }
}
