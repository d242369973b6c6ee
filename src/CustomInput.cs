using UnityEngine;

/// <summary>
/// The touches meant for the 3D world rather than the interface.
/// </summary>
public static class CustomInput
{
	/// <summary>
	/// The screen's touches, unless NGUI is handling a touch on one of its objects; a touch on
	/// UICamera.CustomInputIgnoredGameObject still counts as the world's.
	/// </summary>
	public static Touch[] touches
	{
		get
		{
			GameObject touched = UICamera.currentTouch != null ? UICamera.currentTouch.current : null;
			return touched == null || touched == UICamera.CustomInputIgnoredGameObject ? Input.touches : new Touch[0];
		}
	}
}
