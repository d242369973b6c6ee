/// <summary>
/// Limits on the player's controls that debuffs set (overweight, for example).
/// </summary>
public class PlayerControlDisfunctionData
{
	public bool DisableSprint;
	/// <summary>
	/// Multiplier on the walking speed: 1 is normal, 0 stops the player.
	/// </summary>
	public float SpeedFactor = 1f;
}
