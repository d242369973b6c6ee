using UnityEngine;

/// <summary>
/// On the main camera: whether the view is drawn at the screen's full (retina) resolution,
/// starting from the player's setting; the settings window switches it.
/// </summary>
public class RenderTextureController : MonoBehaviour
{
	public bool IsRetinaGraphicsQuality;

	private void Awake()
	{
		IsRetinaGraphicsQuality = GlobalPlayerData.S.Settings.IsRetinaGraphicsQuality;
	}
}
