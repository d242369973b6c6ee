using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Soomla.Store;
using Shared;

/// <summary>
/// Shared helpers: game data and save files, the current game's scene and map, device and
/// screen queries, and small interface and sound helpers.
/// </summary>
public static class Useful
{
	/// <summary>
	/// The format of the files SaveFile writes; LoadFile answers VERSIONS_MISMATCH for another.
	/// </summary>
	private const byte SAVE_FILE_FORMAT = 1;
	private const string GAME_SAVE_FILE = "game.bin";

	#region Game data
	/// <summary>
	/// Loads a data set from Resources/folder/file into target. False, with target left as it is,
	/// when the data is absent or unreadable.
	/// </summary>
	public static bool LoadUpdatableData(string folder, string file, ISerializable target, double version = 0)
	{
		TextAsset asset = Resources.Load<TextAsset>(folder + "/" + file);
		if (asset == null)
		{
			return false;
		}

		try
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(asset.bytes)))
			{
				target.Load(reader);
			}
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Could not read data " + folder + "/" + file + ": " + e.Message);
			return false;
		}
	}
	#endregion

	#region Save files
	/// <summary>
	/// Writes a save file in the documents folder through a temporary file, which then replaces
	/// the old one, so a failed write never leaves a half-written save.
	/// </summary>
	public static bool SaveFile(string fileName, Action<BinaryWriter> saveAction)
	{
		string path = NativePlugin.GetDocumentsDirectory() + fileName;
		string temporaryPath = path + ".tmp";
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (BinaryWriter writer = new BinaryWriter(File.Create(temporaryPath)))
			{
				writer.Write(SAVE_FILE_FORMAT);
				saveAction(writer);
			}
			File.Move(temporaryPath, path, true);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Could not save " + fileName + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Reads a save file of the documents folder with loadAction, which answers whether it could.
	/// </summary>
	public static DeserializationResults LoadFile(string fileName, Func<BinaryReader, bool> loadAction)
	{
		string path = NativePlugin.GetDocumentsDirectory() + fileName;
		if (!File.Exists(path))
		{
			return DeserializationResults.DATA_NOT_FOUND;
		}

		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				if (reader.ReadByte() != SAVE_FILE_FORMAT)
				{
					return DeserializationResults.VERSIONS_MISMATCH;
				}
				return loadAction(reader) ? DeserializationResults.LOADED_DATA : DeserializationResults.CRITICAL_FAILURE;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Could not load " + fileName + ": " + e.Message);
			return DeserializationResults.CRITICAL_FAILURE;
		}
	}

	/// <summary>
	/// Whether a save file of the documents folder exists.
	/// </summary>
	public static bool DoesFileExist(string fileName)
	{
		return File.Exists(NativePlugin.GetDocumentsDirectory() + fileName);
	}

	/// <summary>
	/// Whether a file exists at a full path.
	/// </summary>
	public static bool IsFileExists(string path)
	{
		return File.Exists(path);
	}

	/// <summary>
	/// The folder of a game's saves: the map's name for an adventure, else the mode's.
	/// </summary>
	internal static string GetGameSaveFolder(GameModes mode, int mapID)
	{
		return (mode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(mapID) : mode.ToString()) + "/";
	}

	/// <summary>
	/// The save file of a game (the player's state).
	/// </summary>
	internal static string GetGameSaveName(GameModes mode, int mapID)
	{
		return GetGameSaveFolder(mode, mapID) + GAME_SAVE_FILE;
	}

	public static bool CanGameBeContinued(GameModes mode, int mapID)
	{
		return DoesFileExist(GetGameSaveName(mode, mapID));
	}

	/// <summary>
	/// Deletes a game's saves. When it is the current game, the player in memory starts afresh too.
	/// </summary>
	public static void RemoveGameSave(GameModes mode, int mapID)
	{
		string folder = NativePlugin.GetDocumentsDirectory() + GetGameSaveFolder(mode, mapID);
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}

		if (GameClient.S != null && mode == GlobalPlayerData.S.CurrentGameMode && mapID == GlobalPlayerData.S.CurrentMapID)
		{
			GameClient.S.CompleteReset(null);
		}
	}
	#endregion

	#region Current game
	/// <summary>
	/// The scene where the current game goes on: the purgatory while the player is in it, else the
	/// map the player was last on (a new game's is its map's).
	/// </summary>
	public static string GetSceneNameToLoad()
	{
		return GameClient.player.PlayerData.IsInPurgatory ? GameClient.PURGATORY_SCENE : GameClient.player.CurrentMap;
	}

	/// <summary>
	/// STORY2 and SURVIVAL2 are played on the second map, the other modes on the first.
	/// </summary>
	public static MapTypes GetCurrentMapType()
	{
		return GlobalPlayerData.S.IsSecondMapMode() ? MapTypes.SECONDARY : MapTypes.PRIMARY;
	}

	/// <summary>
	/// Ends the current run and goes back to the menu: the global save is written and an
	/// adventure's save is removed (its run is over).
	/// </summary>
	public static void ReturnToGameMenu()
	{
		FPSGestures.AreGesturesBlocked = false;
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			RemoveGameSave(GameModes.ADVENTURE, GlobalPlayerData.S.CurrentMapID);
		}
		GlobalPlayerData.S.SaveData();

		UIFade.AddToScene();
		LoadingScreenController.ResetSavedIndicatorDegrees = true;
		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth = 205;
		Application.LoadLevelAsync(GameLauncher.START_SCENE);
	}

	/// <summary>
	/// A store container's price as shown: skill points, or the market price of its good.
	/// </summary>
	public static string GetVirtualGoodPriceAndCurrency(IAPContainer container, VirtualGood good)
	{
		if (container.CurrencyType == IAPContainer.CurrencyTypes.SKILL_POINTS)
		{
			return container.CostInSkillPoints + " " + Locale.Instance.Get("UI/SkillPoints");
		}

		PurchaseWithMarket market = good != null ? good.PurchaseType as PurchaseWithMarket : null;
		return market != null && market.MarketItem != null ? "$" + market.MarketItem.Price.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
	}
	#endregion

	#region Device and screen
	public static bool IsIphone4()
	{
		return NativePlugin.GetModel().StartsWith("iPhone3,");
	}

	/// <summary>
	/// The iPads without a retina screen (iPad 1, iPad 2 and the first iPad mini).
	/// </summary>
	public static bool IsObsoleteIPad()
	{
		string model = NativePlugin.GetModel();
		return model.StartsWith("iPad1,") || model.StartsWith("iPad2,");
	}

	/// <summary>
	/// The third iPad: a retina screen on a slow GPU.
	/// </summary>
	public static bool IsIpad3()
	{
		string model = NativePlugin.GetModel();
		return model == "iPad3,1" || model == "iPad3,2" || model == "iPad3,3";
	}

	/// <summary>
	/// Devices too weak for the compatibility mode's far view: old iOS devices and the GPUs listed
	/// as absolute garbage.
	/// </summary>
	public static bool IsJunkDevice()
	{
		return IsIphone4() || IsObsoleteIPad() || GameSettings.S.AndroidAbsoluteGarbageDevicesGPUNamesSet.Contains(SystemInfo.graphicsDeviceName.ToLower().Trim());
	}

	/// <summary>
	/// Whether the screen is a phone's (wider than a tablet's 4:3); bWide tells a 16:9 or wider one.
	/// </summary>
	public static bool IsPhoneResolution(out bool bWide)
	{
		float aspect = (float)Screen.width / Screen.height;
		bWide = aspect >= 1.7f;
		return aspect > 1.4f;
	}

	/// <summary>
	/// Android builds need their lists' panels rebuilt after a window's opening animation.
	/// </summary>
	public static bool IsUIPanelsHackRequired()
	{
		return NativePlugin.IsAndroid();
	}
	#endregion

	#region Interface
	/// <summary>
	/// Moves a transform's local x; bRound snaps it to a whole pixel.
	/// </summary>
	public static void RepositionX(Transform target, float x, bool bRound = false)
	{
		Vector3 position = target.localPosition;
		position.x = bRound ? Mathf.Round(x) : x;
		target.localPosition = position;
	}

	public static void RepositionY(Transform target, float y, bool bRound = false)
	{
		Vector3 position = target.localPosition;
		position.y = bRound ? Mathf.Round(y) : y;
		target.localPosition = position;
	}

	public static void RepositionXY(Transform target, float x, float y, bool bRound = false)
	{
		Vector3 position = target.localPosition;
		position.x = bRound ? Mathf.Round(x) : x;
		position.y = bRound ? Mathf.Round(y) : y;
		target.localPosition = position;
	}

	public static void SetRotationZ(Transform target, float degrees)
	{
		Vector3 angles = target.localEulerAngles;
		angles.z = degrees;
		target.localEulerAngles = angles;
	}

	/// <summary>
	/// The horizontal angle in degrees (-180 to 180, clockwise seen from above) from where source
	/// looks to the target position.
	/// </summary>
	public static float GetAngleBetweenTwoObjects(Transform source, Vector3 target)
	{
		Vector3 direction = target - source.position;
		Vector3 forward = source.forward;
		float angle = (Mathf.Atan2(direction.x, direction.z) - Mathf.Atan2(forward.x, forward.z)) * Mathf.Rad2Deg;
		return Mathf.DeltaAngle(0f, angle);
	}
	#endregion

	#region Sound
	/// <summary>
	/// A random clip of sounds, other than the last one played when there is a choice; null when
	/// there is none.
	/// </summary>
	public static AudioClip GetRandomSound(ref AudioClip[] sounds, ref int lastIndex)
	{
		if (sounds == null || sounds.Length == 0)
		{
			return null;
		}

		int index = UnityEngine.Random.Range(0, sounds.Length);
		if (sounds.Length > 1 && index == lastIndex)
		{
			index = (index + 1) % sounds.Length;
		}
		lastIndex = index;
		return sounds[index];
	}
	#endregion
}
