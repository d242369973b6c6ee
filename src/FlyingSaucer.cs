using UnityEngine;

/// <summary>
/// A flying saucer placed by the spawn randomizer: it hovers where it was spawned, slowly turning
/// about its vertical axis. The spawner keeps it in view (its transform is locked).
/// </summary>
public class FlyingSaucer : CachedMonoBehaviour
{
	public float RotationSpeed = 10f;

	void Update()
	{
		CachedTransform.Rotate(0f, RotationSpeed * Time.deltaTime, 0f);
	}
}
