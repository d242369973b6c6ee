using UnityEngine;

/// <summary>
/// A guarded area: entering it sets off the alarm, and a player still inside when its countdown
/// runs out is killed by the HUD (once its message has gone). The HUD shows the countdown of the
/// active alarm.
/// </summary>
public class SecuritySystemTrigger : MonoBehaviour
{
	public float AlarmDuration = 60f;

	public static SecuritySystemTrigger ActiveSecuritySystem;

	private float endTime;

	/// <summary>Seconds left before the alarm goes off.</summary>
	public float TTL { get { return Mathf.Max(endTime - Time.time, 0f); } }

	public void OnTimeSkipped(float seconds)
	{
		endTime -= seconds;
	}

	void OnTriggerEnter(Collider col)
	{
		// Layer 11 is the player.
		if (col.gameObject.layer == 11 && ActiveSecuritySystem != this)
		{
			ActiveSecuritySystem = this;
			endTime = Time.time + AlarmDuration;
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == 11 && ActiveSecuritySystem == this)
			ActiveSecuritySystem = null;
	}

	void Update()
	{
		if (ActiveSecuritySystem == this && Time.time >= endTime)
		{
			ActiveSecuritySystem = null;
			if (FPSPlayer.Instance != null && !FPSPlayer.Instance.IsDead && HUD.Instance != null)
				HUD.Instance.KillPlayer(0f);
		}
	}

	void OnDestroy()
	{
		if (ActiveSecuritySystem == this)
			ActiveSecuritySystem = null;
	}
}
