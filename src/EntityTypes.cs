/// <summary>
/// The kind of entity a blueprint assembles.
/// </summary>
public enum EntityTypes
{
	Item
}
