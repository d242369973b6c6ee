using UnityEngine;

/// <summary>
/// A one-shot effect (an explosion) that removes its object after LifeTime seconds.
/// </summary>
public class SelfDestroyer : MonoBehaviour
{
	public float LifeTime = 3f;

	private void Start()
	{
		Destroy(gameObject, LifeTime);
	}
}
