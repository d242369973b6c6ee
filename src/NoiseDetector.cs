using UnityEngine;

/// <summary>
/// The player's hearing: how far the player hears sounds (squared range), how far a sound's own
/// range reaches the player, and how long heard sounds are remembered.
/// </summary>
public class NoiseDetector : MonoBehaviour
{
	public float PlayerHearingRange = 50f * 50f;
	public float PlayerHearingModifier = 1f;
	public float PlayerMemoryModifier = 1f;
}
