using UnityEngine;

/// <summary>
/// A mine: it goes off when the player or a creature steps on it, or when any damage reaches it.
/// </summary>
public class MineExplosion : ExplosiveObject
{
	public override void ApplyDamage(float damage)
	{
		Explode();
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player, 13 the creatures.
		if (col.gameObject.layer == 11 || col.gameObject.layer == 13)
			Explode();
	}
}
