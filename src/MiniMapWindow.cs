using UnityEngine;

/// <summary>
/// The map of the location (Location, set by the opener) and its fog of war: the world is cut in
/// square cells, and the cells the player has walked near are discovered for the rest of the game.
/// Each of the map's icon objects is a note on it, at its place, with its icon and title.
/// </summary>
public class MiniMapWindow : UIWindow
{
	/// <summary>The side of a fog cell, in world units.</summary>
	private const float FOWCellSize = 32f;
	/// <summary>The fog covers FOWSize x FOWSize cells centred on the world's origin.</summary>
	private const int FOWSize = 64;
	/// <summary>How many cells around the player's cell a step discovers.</summary>
	private const int DiscoveryRadius = 1;
	/// <summary>The map's side on the screen: the fog's whole world fits in it.</summary>
	private const float MapSize = 512f;

	public static LocationData Location;

	private static readonly bool[,] discoveredCells = new bool[FOWSize, FOWSize];
	private static int discoveredCellsCount;

	/// <summary>The location's button: its contract and the way to its board.</summary>
	public UILocationButton LocationButton;
	public UILabel HeaderLabel;
	public UILabel DiscoveryLabel;
	public UICustomButton CloseButton;
	public GameObject NotePrefab;

	#region Fog of war
	/// <summary>Which map of the location the position lies on; a location here has one map (0).</summary>
	public static void GetCurrentMapData(Vector3 position, out int mapIndex)
	{
		mapIndex = 0;
	}

	/// <summary>Discovers the cells around the player.</summary>
	public static void ProcessPlayerMovement()
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		int column = Mathf.FloorToInt(position.x / FOWCellSize) + FOWSize / 2;
		int row = Mathf.FloorToInt(position.z / FOWCellSize) + FOWSize / 2;
		for (int x = column - DiscoveryRadius; x <= column + DiscoveryRadius; x++)
		{
			for (int y = row - DiscoveryRadius; y <= row + DiscoveryRadius; y++)
			{
				if (x >= 0 && y >= 0 && x < FOWSize && y < FOWSize && !discoveredCells[x, y])
				{
					discoveredCells[x, y] = true;
					discoveredCellsCount++;
				}
			}
		}
	}

	/// <summary>The discovered share of the map, in whole percent.</summary>
	public static int GetFOWDiscoveryPercent()
	{
		return discoveredCellsCount * 100 / (FOWSize * FOWSize);
	}

	/// <summary>Covers the whole map with fog again (a new game).</summary>
	public static void ResetFOWTextures()
	{
		System.Array.Clear(discoveredCells, 0, discoveredCells.Length);
		discoveredCellsCount = 0;
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Location.Title;
		LocationButton.CurrentLocation = Location;
		DiscoveryLabel.text = Locale.Instance.Get("UI/Statistics/FOWDiscoveryPercent") + " " + GetFOWDiscoveryPercent() + "%";
		CloseButton.onClickAction = onCloseButtonClick;
		float scale = MapSize / (FOWSize * FOWCellSize);
		foreach (MapIconObject icon in MapIconObject.MapIconObjects)
		{
			UIMiniMapNote note = UI.AddUIObject<UIMiniMapNote>(CachedGameObject, NotePrefab);
			note.CachedGameObject.name = icon.CachedGameObject.name;
			Vector3 position = icon.CachedTransform.position;
			note.CachedTransform.localPosition = new Vector3(position.x * scale, position.z * scale, 0f);
			note.Icon.spriteName = icon.GetIconName();
			note.Icon.cachedTransform.localScale = new Vector3(icon.ScaleVector.x, icon.ScaleVector.y, 1f);
			note.Label.text = Locale.Instance.Get("UI/Map/Icons/" + icon.IconType);
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE);
	}
}
