using UnityEngine;

/// <summary>
/// The player's view direction: yaw and pitch from the look input, a roll while the player is
/// knocked down. While blocked (a quick time event) others aim it and it keeps their aim.
/// </summary>
public class SmoothMouseLook : CachedMonoBehaviour
{
	public float Sensitivity = 90f;
	public float MinimumPitch = -80f;
	public float MaximumPitch = 80f;
	public float KnockDownRoll = 70f;
	public float KnockDownSpeed = 90f;

	[HideInInspector]
	public bool IsBlocked;
	[HideInInspector]
	public bool IsKnockDownInProgress;
	[HideInInspector]
	public bool IsPlayerKnockedDown;

	private float yaw;
	private float pitch;
	private float roll;

	void Awake()
	{
		readAngles();
	}

	void Update()
	{
		if (IsKnockDownInProgress)
		{
			float target = IsPlayerKnockedDown ? KnockDownRoll : 0f;
			roll = Mathf.MoveTowards(roll, target, KnockDownSpeed * Time.deltaTime);
			IsKnockDownInProgress = roll != target;
		}

		if (IsBlocked)
		{
			readAngles();
			return;
		}

		if (!IsPlayerKnockedDown)
		{
			yaw += Input.GetAxis("Mouse X") * Sensitivity * Time.deltaTime;
			pitch = Mathf.Clamp(pitch + Input.GetAxis("Mouse Y") * Sensitivity * Time.deltaTime, MinimumPitch, MaximumPitch);
		}
		CachedTransform.rotation = Quaternion.Euler(-pitch, yaw, roll);
	}

	/// <summary>
	/// Turns the view to the given angles (x pitch down, y yaw).
	/// </summary>
	public void SetRotation(Vector3 euler)
	{
		yaw = euler.y;
		pitch = Mathf.Clamp(-Mathf.DeltaAngle(0f, euler.x), MinimumPitch, MaximumPitch);
		CachedTransform.rotation = Quaternion.Euler(-pitch, yaw, roll);
	}

	private void readAngles()
	{
		Vector3 euler = CachedTransform.eulerAngles;
		yaw = euler.y;
		pitch = -Mathf.DeltaAngle(0f, euler.x);
	}
}
