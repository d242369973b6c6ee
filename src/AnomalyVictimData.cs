/*
 * Holds per-victim exposure state: timing values, object and controller references, and a player
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnomalyVictimData
{
	public float ExposureStartTime;
	public float NextDebuffTime;
	public GameObject VictimObject; 
	public Transform VictimTransform; 
	public Debuffs.DebuffsController VictimController; 
	public CharacterDamage NPCVictimData; 
	public bool IsPlayer;
	public bool AppliedOnce = false;
	/// <summary>
	/// Starts empty for each new instance; holds debuffs tracked for this victim.
	/// </summary>
	public List<Debuffs.TimeDependentDebuff> curDebuffs = new List<Debuffs.TimeDependentDebuff>();
}
