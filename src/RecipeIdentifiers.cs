/// <summary>
/// The names of the RecipeIDs data set's IDs.
/// </summary>
public class RecipeIdentifiers : IdentifiersTable<RecipeIdentifiers>
{
	protected override string Folder { get { return StorageNames.RecipeIDs; } }
}
