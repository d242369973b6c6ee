using System.Collections.Generic;
using UnityEngine;
using Anomalies;

/// <summary>
/// An anomaly built by a generator from the properties picked for it: its effects, visuals, growth,
/// movement and conditions, and the artifacts that react to it.
/// </summary>
public class RandomAnomaly : MovingAnomaly
{
	/// <summary>Distance from an anomaly's edge at which a reacting artifact stops reacting.</summary>
	public const float ArtifactReactionDistance = 10f;

	/// <summary>Generated anomalies; their generator takes them out when it is destroyed.</summary>
	public static BetterList<RandomAnomaly> AnomaliesList = new BetterList<RandomAnomaly>();

	[HideInInspector]
	public bool IsMoving;

	[HideInInspector]
	public List<int> ReactingArtifactIDs = new List<int>();

	public override bool IsMovingAnomaly
	{
		get { return IsMoving; }
	}

	/// <summary>
	/// How strongly the artifact reacts at this position: from 1 at (or inside) the edge of the
	/// nearest anomaly it reacts to, down to 0 at ArtifactReactionDistance from it.
	/// </summary>
	public static float GetArtifactReactions(ArtifactItem artifact, Vector3 position)
	{
		float reaction = 0f;
		for (int i = 0; i < AnomaliesList.size; i++)
		{
			RandomAnomaly anomaly = AnomaliesList[i];
			if (!anomaly.ReactingArtifactIDs.Contains(artifact.ID))
				continue;

			float distance = Mathf.Max((position - anomaly.CachedTransform.position).magnitude - anomaly.mySize, 0f);
			reaction = Mathf.Max(reaction, 1f - distance / ArtifactReactionDistance);
		}
		return reaction;
	}

	/// <summary>
	/// Takes on a property's sections. Called before the anomaly wakes.
	/// </summary>
	public void ApplyProperty(UniversalAnomalyProperty property)
	{
		AnomalyPropertyType type = property.Type;
		ReactingArtifactIDs.AddRange(property.ArtifactsReaction);

		if ((type & AnomalyPropertyType.EFFECTS) != 0)
			possibleDebuffs.AddRange(property.Effects);

		if ((type & AnomalyPropertyType.VISUALS) != 0)
		{
			AnomalyPassiveVisuals visuals = GetComponent<AnomalyPassiveVisuals>();
			if (visuals == null)
				visuals = gameObject.AddComponent<AnomalyPassiveVisuals>();
			for (int i = 0; i < property.Visuals.Count; i++)
				visuals.allVisuals.Add(property.Visuals[i].Clone());
		}

		if ((type & AnomalyPropertyType.GROWCURVE) != 0)
		{
			GrowOverTime = true;
			GrowCurve = property.GrowCurve;
			GrowPostWrapMode = property.GrowCurveWrap;
			TimeMod = property.GrowCurveTimeMod;
		}

		if ((type & AnomalyPropertyType.SCALEMOD) != 0)
			ScaleModCurve = property.ScaleModCurve;

		if ((type & AnomalyPropertyType.DAMAGEMOD) != 0)
			DamageModCurve = property.DamageModCurve;

		if ((type & AnomalyPropertyType.MOVEMENT) != 0)
		{
			IsMoving = true;
			MinSpeed = property.RandomMoveMinSpeed;
			MaxSpeed = property.RandomMoveMaxSpeed;
		}

		if ((type & AnomalyPropertyType.CONDITIONS) != 0)
		{
			UseCooldown = property.IsCooldown;
			if (property.IsCooldown)
				CooldownTime = property.CooldownTime;
			reactOnSound = property.IsSound;
			if (property.IsSound)
				soundTimeMod = property.SoundAgressionMod;
			if (property.Entrance)
				ApplyOnEnter = property.ApplyOnEnter;
			if (property.Refresh)
			{
				DebuffsRefreshPeriod = property.DebuffsRefreshPeriod;
				EffectsEndInAnomaly = property.EffectsEndInAnomaly;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		AnomaliesList.Add(this);
	}

	protected override void MoveMe(float? _realTime = null)
	{
		if (IsMoving)
			base.MoveMe(_realTime);
	}
}
