using System.Collections.Generic;
using UnityEngine;
using Debuffs;

/// <summary>
/// Debuffs that a thrown object (a Molotov cocktail) spreads when it bursts: each victim within
/// Radius gets the effects sampled at its normalized distance.
/// </summary>
public class DebuffsManager : CachedMonoBehaviour
{
	private const int PLAYER_LAYER = 11;
	private const int MOBS_LAYER = 13;

	public float Radius = 3f;
	public List<AllDebuffCurvyParameters> Effects = new List<AllDebuffCurvyParameters>();

	/// <summary>
	/// Applies the effects around the source, or to the victim alone when one is given.
	/// </summary>
	public void ProcessExplosion(GameObject source, GameObject victim)
	{
		Vector3 center = source.transform.position;
		if (victim != null)
		{
			applyEffects(source, victim, (victim.transform.position - center).magnitude);
			return;
		}

		Collider[] colliders = Physics.OverlapSphere(center, Radius, (1 << PLAYER_LAYER) | (1 << MOBS_LAYER));
		for (int i = 0; i < colliders.Length; i++)
		{
			applyEffects(source, colliders[i].gameObject, (colliders[i].transform.position - center).magnitude);
		}
	}

	private void applyEffects(GameObject source, GameObject victim, float distance)
	{
		float normDistance = Radius > 0f ? Mathf.Clamp01(distance / Radius) : 0f;
		CharacterDamage character = victim.GetComponent<CharacterDamage>();
		bool isPlayer = victim.layer == PLAYER_LAYER;
		if (!isPlayer && character == null)
		{
			return;
		}

		for (int i = 0; i < Effects.Count; i++)
		{
			AllDebuffParameters parameters = Effects[i].ToParameters(normDistance);
			BaseDebuff debuff = DebuffsFactory.GetDebuffByType(parameters.type);
			if (debuff == null)
			{
				continue;
			}
			debuff.FromParams(parameters);
			if (debuff.Probability < Random.Range(0f, 1f))
			{
				continue;
			}
			debuff.source = DebuffSource.GAMEOBJECT;
			debuff.sourceObj = source;
			debuff.DRSource = DeathReason.EXPLOSION;
			if (isPlayer)
			{
				GameClient.player.PlayerData.ApplyDebuff(debuff);
			}
			else
			{
				character.ApplyDebuff(debuff);
			}
		}
	}
}
