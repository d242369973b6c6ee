using UnityEngine;

/// <summary>
/// The fishing rod's use (it sits beside the rod's WeaponBehavior): the first use casts at a
/// fishing spot in front of the player; when the fish bites the HUD's catching game starts, and
/// each further use is an attempt to catch it.
/// </summary>
public class FishingRod : CachedMonoBehaviour
{
	public float CastDistance = 15f;
	public LayerMask CastMask = ~(1 << 11);

	private FishController fish;
	private float biteTime;
	private bool catching;

	/// <summary>
	/// Fishing is possible where there are fishing spots.
	/// </summary>
	public static bool IsFishingAllowed()
	{
		return FishController.AllFish.Count > 0;
	}

	public void Use()
	{
		if (catching)
		{
			FishCatchResults result = HUD.Instance.AttemptToCatchFish(fish);
			if (result == FishCatchResults.FAILED_ATTEMPT)
			{
				return;
			}
			if (result == FishCatchResults.CAUGHT_FISH)
			{
				fish.Catch();
			}
			catching = false;
			fish = null;
			return;
		}
		if (fish != null)
		{
			return;
		}
		Transform view = FPSPlayer.Instance.mainCamTransform;
		RaycastHit hit;
		if (Physics.Raycast(view.position, view.forward, out hit, CastDistance, CastMask.value))
		{
			fish = hit.collider.GetComponent<FishController>();
			if (fish != null)
			{
				biteTime = Time.time + Random.Range(fish.MinBiteDelay, fish.MaxBiteDelay);
			}
		}
	}

	void Update()
	{
		if (fish != null && !catching && Time.time >= biteTime)
		{
			catching = true;
			HUD.Instance.StartFishCatchingMiniGame(fish.Type);
		}
	}

	/// <summary>
	/// Putting the rod away ends the fishing.
	/// </summary>
	void OnDisable()
	{
		if (catching)
		{
			HUD.Instance.CancelFishingMiniGame();
		}
		catching = false;
		fish = null;
	}
}
