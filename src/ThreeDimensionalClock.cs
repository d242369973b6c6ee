using UnityEngine;

/// <summary>A clock hanging in the world over a construction, facing the camera: the time TimeRequestCallback answers, read each frame.</summary>
public class ThreeDimensionalClock : CachedMonoBehaviour
{
	public UILabel TimeLabel;
	public HUD.TimeRequestDelegate TimeRequestCallback;

	public bool Visible
	{
		get { return CachedGameObject.activeSelf; }
		set { CachedGameObject.SetActive(value); }
	}

	/// <summary>Places the clock yOffset above the host position.</summary>
	public void Initialize(Vector3 hostPosition, float yOffset)
	{
		CachedTransform.position = hostPosition + Vector3.up * yOffset;
	}

	public void UpdateTime()
	{
		if (TimeRequestCallback != null)
		{
			TimeLabel.text = DayController.RSecondsToString(Mathf.Max(0f, TimeRequestCallback()));
		}
	}

	private void LateUpdate()
	{
		UpdateTime();
		Camera camera = Camera.main;
		if (camera != null)
		{
			CachedTransform.rotation = Quaternion.LookRotation(CachedTransform.position - camera.transform.position);
		}
	}
}
