using UnityEngine;

/// <summary>
/// A button hanging in the world over a construction or object (on the HUD's world-space panel).
/// It turns to face the camera unless AllowLookAt is off.
/// </summary>
public class ThreeDimensionalButton : CachedMonoBehaviour
{
	public UICustomButton Button;
	public bool AllowLookAt = true;
	public HUD.ThreeDimensionalButtonTypes Type;

	public bool Visible
	{
		get { return CachedGameObject.activeSelf; }
		set { CachedGameObject.SetActive(value); }
	}

	/// <summary>Places the button yOffset above the host position.</summary>
	public void Initialize(Vector3 hostPosition, float yOffset)
	{
		CachedTransform.position = hostPosition + Vector3.up * yOffset;
	}

	private void LateUpdate()
	{
		Camera camera = Camera.main;
		if (AllowLookAt && camera != null)
		{
			CachedTransform.rotation = Quaternion.LookRotation(CachedTransform.position - camera.transform.position);
		}
	}
}
