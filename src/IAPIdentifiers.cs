/// <summary>
/// The names of the IAPIDs data set's IDs.
/// </summary>
public class IAPIdentifiers : IdentifiersTable<IAPIdentifiers>
{
	protected override string Folder { get { return StorageNames.IAPIDs; } }
}
