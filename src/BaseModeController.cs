using UnityEngine;

/// <summary>
/// Present in a scene played as the player's base: shops there sell rather than craft.
/// </summary>
public class BaseModeController : MonoBehaviour
{
	public static BaseModeController Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
