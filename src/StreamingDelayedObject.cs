using UnityEngine;

/// <summary>
/// A spawned object held back (hidden) or due for removal until the player no longer sees its
/// position.
/// </summary>
public class StreamingDelayedObject
{
	public StreamingObject obj;
	public Vector3 position;
	/// <summary>True to destroy the object once unseen, false to reveal it.</summary>
	public bool ToDestroy;
}
