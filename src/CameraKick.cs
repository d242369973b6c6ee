using UnityEngine;

/// <summary>
/// The main camera follows the player's eyes (the view of SmoothMouseLook), easing in behind their
/// movement, and shakes off the kicks hits and recoil give it.
/// </summary>
public class CameraKick : CachedMonoBehaviour
{
	public float followSpeed = 20f;
	public float recoverySpeed = 6f;

	private Transform eyes;

	void Start()
	{
		eyes = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform;
		CachedTransform.position = eyes.position;
	}

	void LateUpdate()
	{
		Quaternion kick = Quaternion.Inverse(eyes.rotation) * CachedTransform.rotation;
		kick = Quaternion.Slerp(kick, Quaternion.identity, recoverySpeed * Time.deltaTime);
		CachedTransform.rotation = eyes.rotation * kick;
		CachedTransform.position = Vector3.Lerp(CachedTransform.position, eyes.position, followSpeed * Time.deltaTime);
	}

	/// <summary>
	/// After the player is moved to pos the camera is at the eyes at once, without easing.
	/// </summary>
	public void TeleportToPosition(Vector3 pos)
	{
		CachedTransform.position = pos + (eyes.position - FPSPlayer.Instance.CachedTransform.position);
	}
}
