using UnityEngine;

/// <summary>
/// The scene's ambient sound source, played at the player's ambient volume.
/// </summary>
public class MusicChanger : MonoBehaviour
{
	public static MusicChanger Instance { get; private set; }

	public AudioSource Source;

	private void Awake()
	{
		Instance = this;
		if (Source == null)
		{
			Source = GetComponent<AudioSource>();
		}
		if (Source != null)
		{
			Source.volume = GlobalPlayerData.S.Settings.AmbientVolumePercent / 100f;
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
