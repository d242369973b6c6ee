/// <summary>
/// The names of the challenge tasks' IDs.
/// </summary>
public class ChallengeTaskIdentifiers : IdentifiersTable<ChallengeTaskIdentifiers>
{
	protected override string Folder { get { return StorageNames.ChallengeTaskIDs; } }
}
