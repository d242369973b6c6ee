/// <summary>
/// Marks a streamed object that already exists in the world and is only moved into place when it
/// spawns; None is an ordinary object instantiated from its template.
/// </summary>
public enum SpecObjTypes : byte
{
	None
}
