/// <summary>
/// Names of the IDs of the day bonuses.
/// </summary>
public class DayBonusIdentifiers : IdentifiersTable<DayBonusIdentifiers>
{
	protected override string Folder { get { return StorageNames.DayBonusIDs; } }
}
