using UnityEngine;

/// <summary>Something the HUD shows a health bar for while it is targeted (EntityController).</summary>
public interface IUITarget
{
	Transform GetTransform();

	/// <summary>How high above its position the bar shows.</summary>
	float GetHeightOffset();

	/// <summary>Whether its vanishing time counts in unscaled time.</summary>
	bool IsRealTime();

	HUD.ProgressData ProgressDataCallback();
}
