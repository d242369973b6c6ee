using UnityEngine;
using Soomla.Store;

/// <summary>
/// The first scene's ("start") launcher: at the game's start it starts the store with the game's
/// goods and creates the GameClient; each time "start" loads (at launch and on every return to the
/// menu) it puts the game menu on the scene's interface. The menu has no scene of its own: the
/// code returns to the menu by loading "start".
/// </summary>
public class GameLauncher : MonoBehaviour
{
	public const string START_SCENE = "start";

	/// <summary>
	/// The store's goods: those of the IAP data (IAPData.CreateVirtualGoods).
	/// </summary>
	public class StoreAssets : IStoreAssets
	{
		private VirtualGood[] goods;

		public VirtualGood[] GetGoods()
		{
			if (goods == null)
			{
				goods = IAPData.S.CreateVirtualGoods();
			}
			return goods;
		}
	}

	public static readonly StoreAssets SoomlaStoreAssets = new StoreAssets();

	private static bool bLaunched;

	private void Start()
	{
		if (!bLaunched)
		{
			bLaunched = true;
			SoomlaStore.Initialize(SoomlaStoreAssets);
		}

		if (GameClient.S == null)
		{
			GameClient.Create();
		}

		UIGameMenu.AddToScene();
	}
}
