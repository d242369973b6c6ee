using UnityEngine;

/// <summary>
/// A trigger over a bridge: while the player stands in one, the water beneath does not slow them.
/// </summary>
public class BridgeTrigger : MonoBehaviour
{
	private static int enteredBridgesCount;
	private bool bPlayerInside;

	public static bool IsAnyBridgeEntered()
	{
		return enteredBridgesCount > 0;
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (!bPlayerInside && col.gameObject.layer == 11)
		{
			bPlayerInside = true;
			enteredBridgesCount++;
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (bPlayerInside && col.gameObject.layer == 11)
		{
			bPlayerInside = false;
			enteredBridgesCount--;
		}
	}

	void OnDestroy()
	{
		if (bPlayerInside)
		{
			bPlayerInside = false;
			enteredBridgesCount--;
		}
	}
}
