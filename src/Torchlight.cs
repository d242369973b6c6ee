using UnityEngine;

/// <summary>
/// The player's burning torch: its light dims as it burns down over BurnTime seconds of game time
/// (a skipped time, such as sleep, burns it too) and goes out at the end.
/// </summary>
public class Torchlight : CachedMonoBehaviour
{
	public static Torchlight Instance { get; private set; }

	public float BurnTime = 600f;
	public float MaxIntensity = 1.5f;

	private Light lightSource;
	private float remainingTime;

	void Awake()
	{
		lightSource = GetComponent<Light>();
	}

	void Start()
	{
		remainingTime = BurnTime;
	}

	void OnEnable()
	{
		Instance = this;
	}

	void OnDisable()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		burn(Time.deltaTime);
	}

	public void OnTimeSkipped(float seconds)
	{
		burn(seconds);
	}

	private void burn(float seconds)
	{
		remainingTime = Mathf.Max(remainingTime - seconds, 0f);
		lightSource.intensity = MaxIntensity * remainingTime / BurnTime;
		lightSource.enabled = remainingTime > 0f;
	}
}
