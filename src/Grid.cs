using UnityEngine;

/// <summary>
/// The world grid of a map that is not streamed; grid is the current map's, null when none is
/// loaded.
/// </summary>
public class Grid : MonoBehaviour
{
	public static Grid grid;

	private void Awake()
	{
		grid = this;
	}

	private void OnDestroy()
	{
		if (grid == this)
		{
			grid = null;
		}
	}
}
