/// <summary>
/// Names of the anomaly IDs.
/// </summary>
public class AnomalyIdentifiers : IdentifiersTable<AnomalyIdentifiers>
{
	protected override string Folder { get { return StorageNames.AnomalyIDs; } }
}
