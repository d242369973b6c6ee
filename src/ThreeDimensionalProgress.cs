using UnityEngine;

/// <summary>A progress text hanging in the world over an object, facing the camera: what ProgressRequestCallback answers.</summary>
public class ThreeDimensionalProgress : CachedMonoBehaviour
{
	public UILabel ProgressLabel;
	public HUD.ProgressDataRequestDelegate ProgressRequestCallback;

	public bool Visible
	{
		get { return CachedGameObject.activeSelf; }
		set { CachedGameObject.SetActive(value); }
	}

	/// <summary>Places the progress yOffset above the host position.</summary>
	public void Initialize(Vector3 hostPosition, float yOffset)
	{
		CachedTransform.position = hostPosition + Vector3.up * yOffset;
	}

	public void UpdateProgress()
	{
		if (ProgressRequestCallback != null)
		{
			ProgressLabel.text = ProgressRequestCallback().ProgressString;
		}
	}

	private void LateUpdate()
	{
		Camera camera = Camera.main;
		if (camera != null)
		{
			CachedTransform.rotation = Quaternion.LookRotation(CachedTransform.position - camera.transform.position);
		}
	}
}
