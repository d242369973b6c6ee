/// <summary>
/// Kinds of objects the player places in the world and that are saved with him (Player.SpecialObjects); stored as a byte.
/// </summary>
public enum SpecialObjectType
{
	None,
	Placeholder,
	Fireplace,
	Fumatory,
	MetalWorkbench,
	Stove,
	Trap
}
