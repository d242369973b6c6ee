using UnityEngine;

/// <summary>
/// A world object the player activates by tapping it on the screen while standing close enough.
/// </summary>
public interface IInteractiveObject
{
	void Activate();
	Transform GetTransform();
}
