/// <summary>
/// What an anomaly bonus gives; stored as a byte.
/// </summary>
public enum BonusType : byte
{
	NOTHING = 0,
}
