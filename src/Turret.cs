using System.Collections.Generic;
using UnityEngine;
using Debuffs;

/// <summary>
/// Turret construction: it shoots the nearest living creature within its range at a steady rate.
/// </summary>
public class Turret : Construction
{
	public float Range = 15f;
	public float Damage = 20f;
	public float FirePeriod = 1f;

	public static HashSet<Turret> AllTurrets = new HashSet<Turret>();

	private float nextShotTime;

	/// <summary>
	/// Adds the turrets between the two squared flat distances from the player (both inclusive);
	/// manually placed ones are left out.
	/// </summary>
	public static void GetTurrets(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Turret t in AllTurrets)
		{
			if (t.IsPlacedManually)
				continue;

			position.y = t.CachedTransform.position.y;
			float sqrDistance = (position - t.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(t.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.TURRET, true));
		}
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	protected override void Start()
	{
		base.Start();
		AllTurrets.Add(this);
	}

	protected override void Update()
	{
		base.Update();

		if (Time.time < nextShotTime)
			return;

		// Creatures are on layer 13.
		Vector3 position = CachedTransform.position;
		Collider[] colliders = Physics.OverlapSphere(position, Range, 1 << 13);
		CharacterDamage target = null;
		float targetSqrDistance = float.MaxValue;
		for (int i = 0; i < colliders.Length; i++)
		{
			CharacterDamage creature = colliders[i].GetComponent<CharacterDamage>();
			float sqrDistance = (colliders[i].transform.position - position).sqrMagnitude;
			if (creature != null && creature.hitPoints > 0f && sqrDistance < targetSqrDistance)
			{
				target = creature;
				targetSqrDistance = sqrDistance;
			}
		}

		if (target != null)
			target.ApplyDamage(Damage, Vector3.zero, CachedTransform, DamageType.PHYSICAL, 0f, false);
		// Looked for once a period too, so a creature coming into range is shot within one.
		nextShotTime = Time.time + FirePeriod;
	}

	void OnDestroy()
	{
		AllTurrets.Remove(this);
	}
}
