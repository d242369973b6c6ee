using System.IO;
using UnityEngine;

/// <summary>
/// Saves and rebuilds the player's special objects (constructions and placeholders), each through
/// its own class's Save and Load.
/// </summary>
public static class SpecialSpawnFactory
{
	public static void Save(GameObject go, SpecialObjectType type, BinaryWriter writer)
	{
		switch (type)
		{
			case SpecialObjectType.Placeholder:
				ConstructionPlaceholderTrigger.Save(writer, go);
				break;
			case SpecialObjectType.Fireplace:
				Fireplace.Save(writer, go);
				break;
			case SpecialObjectType.Stove:
				Stove.Save(writer, go);
				break;
			case SpecialObjectType.Fumatory:
				Fumatory.Save(writer, go);
				break;
			case SpecialObjectType.MetalWorkbench:
				MetalWorkbench.Save(writer, go);
				break;
			case SpecialObjectType.Trap:
				TrapTrigger.Save(writer, go);
				break;
		}
	}

	/// <summary>
	/// The rebuilt object, or null for a type without a loader.
	/// </summary>
	public static GameObject Load(SpecialObjectType type, BinaryReader reader)
	{
		switch (type)
		{
			case SpecialObjectType.Placeholder:
				return ConstructionPlaceholderTrigger.Load(reader);
			case SpecialObjectType.Fireplace:
				return Fireplace.Load(reader);
			case SpecialObjectType.Stove:
				return Stove.Load(reader);
			case SpecialObjectType.Fumatory:
				return Fumatory.Load(reader);
			case SpecialObjectType.MetalWorkbench:
				return MetalWorkbench.Load(reader);
			case SpecialObjectType.Trap:
				return TrapTrigger.Load(reader);
		}
		return null;
	}
}
