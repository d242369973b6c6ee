using UnityEngine;

/// <summary>
/// Base behaviour that looks up its GameObject and Transform once and keeps them.
/// </summary>
public class CachedMonoBehaviour : MonoBehaviour
{
	private GameObject cachedGameObject;
	private Transform cachedTransform;

	public GameObject CachedGameObject
	{
		get
		{
			if (cachedGameObject == null)
			{
				cachedGameObject = gameObject;
			}
			return cachedGameObject;
		}
	}

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}
}
