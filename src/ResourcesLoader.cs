using UnityEngine;

/// <summary>
/// Loads prefabs from Resources by path.
/// </summary>
public static class ResourcesLoader
{
	public static GameObject LoadGameObject(string path)
	{
		return Resources.Load<GameObject>(path);
	}

	/// <summary>
	/// The component of type T on the prefab at path, or null when the prefab or the component is
	/// missing.
	/// </summary>
	public static T LoadComponent<T>(string path) where T : Component
	{
		GameObject prefab = LoadGameObject(path);
		return prefab != null ? prefab.GetComponent<T>() : null;
	}
}
