using UnityEngine;

/// <summary>
/// A world object (crate, fence ...) that breaks apart once it has taken enough damage.
/// </summary>
public class BreakableObject : CachedMonoBehaviour
{
	public float HitPoints = 50f;

	public void ApplyDamage(float damage)
	{
		if (HitPoints <= 0f)
			return;

		HitPoints -= damage;
		if (HitPoints <= 0f)
			Destroy(CachedGameObject);
	}
}
