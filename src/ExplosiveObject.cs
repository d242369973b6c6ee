using UnityEngine;
using Debuffs;

/// <summary>
/// A world object (barrel, gas tank ...) that explodes once it has taken enough damage, hurting
/// the player, creatures and objects around it; its blast can set off other explosives.
/// </summary>
public class ExplosiveObject : CachedMonoBehaviour
{
	public float HitPoints = 30f;
	public float ExplosionRadius = 5f;
	public float ExplosionDamage = 100f;
	/// <summary>Layers the blast reaches: the player (11), creatures (13) and objects (19).</summary>
	public LayerMask ExplosionMask = (1 << 11) | (1 << 13) | (1 << 19);

	private bool bExploded;

	public virtual void ApplyDamage(float damage)
	{
		if (bExploded)
			return;

		HitPoints -= damage;
		if (HitPoints <= 0f)
			Explode();
	}

	/// <summary>
	/// The damage falls off linearly from the full amount at the centre to none at the radius.
	/// </summary>
	protected void Explode()
	{
		if (bExploded)
			return;
		// Set first, so a chained blast reaching this object back does not explode it twice.
		bExploded = true;

		Vector3 explosionPos = CachedTransform.position;
		Collider[] colliders = Physics.OverlapSphere(explosionPos, ExplosionRadius, ExplosionMask.value);
		for (int i = 0; i < colliders.Length; i++)
		{
			GameObject obj = colliders[i].gameObject;
			if (obj == CachedGameObject)
				continue;

			float damage = ExplosionDamage * (1f - Mathf.Clamp01((obj.transform.position - explosionPos).magnitude / ExplosionRadius));
			switch (obj.layer)
			{
				case 11:
					FPSPlayer fpsPlayer = obj.GetComponent<FPSPlayer>();
					if (fpsPlayer != null)
						fpsPlayer.ApplyDamage(CachedTransform, damage, DamageType.PHYSICAL, DeathReason.EXPLOSION, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false, null);
					break;
				case 13:
					CharacterDamage characterDamage = obj.GetComponent<CharacterDamage>();
					if (characterDamage != null)
						characterDamage.ApplyDamage(damage, Vector3.zero, CachedTransform, DamageType.PHYSICAL, 0f, false);
					break;
				case 19:
					BreakableObject breakableObject = obj.GetComponent<BreakableObject>();
					if (breakableObject != null)
						breakableObject.ApplyDamage(damage);
					else
					{
						ExplosiveObject explosiveObject = obj.GetComponent<ExplosiveObject>();
						if (explosiveObject != null)
							explosiveObject.ApplyDamage(damage);
					}
					break;
			}
		}

		Destroy(CachedGameObject);
	}
}
