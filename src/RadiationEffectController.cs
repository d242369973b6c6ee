using UnityEngine;

/// <summary>
/// Keeps the radiation factor (the strength of the radiation effect) in step with the radiating
/// anomalies around the player, and clears it when none is in range.
/// </summary>
public static class RadiationEffectController
{
	public static void UpdateRadiation(Vector3 playerPosition, float maxDistance)
	{
		CripplingAnomaly nearestAnomaly;
		CripplingAnomaly.GetNearestAnomalySqrDistance(playerPosition, maxDistance, false, out nearestAnomaly);
		// The anomaly sets the factor only when it finds one, so none found must clear it here.
		if (nearestAnomaly == null)
			CripplingAnomaly.RadiationFactor = 0f;
	}
}
