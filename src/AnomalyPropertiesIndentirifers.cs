/// <summary>
/// Names of the anomaly property IDs.
/// </summary>
public class AnomalyPropertiesIndentirifers : IdentifiersTable<AnomalyPropertiesIndentirifers>
{
	protected override string Folder { get { return StorageNames.AnomalyPropertyIDs; } }
}
