using UnityEngine;

/// <summary>
/// A fire the player cooks at (campfire, fireplace, stove): crafts started there are handed to it
/// when they finish.
/// </summary>
public interface ICampfireConstruction
{
	/// <summary>Seconds of burning left.</summary>
	float TTL { get; }
	Transform CachedTransform { get; }
	/// <summary>How much burning time a unit of fuel gives.</summary>
	float Efficiency { get; }
	void Feed(float amount);
	void AddCraftData(CraftedItemData craftData);
}
