/// <summary>
/// What Useful.LoadFile found.
/// </summary>
public enum DeserializationResults
{
	LOADED_DATA,
	DATA_NOT_FOUND,
	VERSIONS_MISMATCH,
	CRITICAL_FAILURE
}
