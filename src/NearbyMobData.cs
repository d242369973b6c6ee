using UnityEngine;

/// <summary>
/// A mob found near the player: where it is, its alert state, its squared distance and eye height.
/// </summary>
public struct NearbyMobData
{
	public Transform Trans;
	public MobState State;
	public float SquareDistance;
	public float EyeHeight;

	public NearbyMobData(Transform trans, MobState state, float squareDistance, float eyeHeight)
	{
		Trans = trans;
		State = state;
		SquareDistance = squareDistance;
		EyeHeight = eyeHeight;
	}
}
