using System.Collections.Generic;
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
	/// The store's goods: one for each real-money container of the IAP data, sold under the
	/// container's identifier. Generic resource containers (skill points packs) can be bought
	/// again and again; the others are bought once and kept. The IAP data holds no market prices,
	/// so the market items carry none.
	/// </summary>
	public class StoreAssets : IStoreAssets
	{
		private VirtualGood[] goods;

		public VirtualGood[] GetGoods()
		{
			if (goods == null)
			{
				List<VirtualGood> list = new List<VirtualGood>();
				foreach (KeyValuePair<int, IAPContainer> pair in IAPData.S.ContainersMap)
				{
					IAPContainer container = pair.Value;
					if (container.CurrencyType != IAPContainer.CurrencyTypes.REAL_MONEY)
					{
						continue;
					}

					string itemID = IAPIdentifiers.S.GetValue(pair.Key);
					PurchaseWithMarket purchase = new PurchaseWithMarket(itemID, 0);
					if (container.Type == CraftedResourceType.GENERIC)
					{
						list.Add(new SingleUseVG(container.Title, string.Empty, itemID, purchase));
					}
					else
					{
						list.Add(new LifetimeVG(container.Title, string.Empty, itemID, purchase));
					}
				}
				goods = list.ToArray();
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
