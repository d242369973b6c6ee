/// <summary>
/// The names of the object visibility triggers' IDs.
/// </summary>
public class ObjectVisibilityTriggerIdentifiers : IdentifiersTable<ObjectVisibilityTriggerIdentifiers>
{
	protected override string Folder { get { return StorageNames.ObjectVisibilityTriggerIDs; } }
}
