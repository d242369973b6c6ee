// Stand-in for Soomla's StoreInfo: holds the goods of the assets given at initialisation and finds them by product id.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreInfo
	{
		static readonly List<VirtualGood> goods = new List<VirtualGood>();

		internal static int GoodsCount { get { return goods.Count; } }

		/// <summary>Replaces the goods with those of the assets (SoomlaStore.Initialize calls it).</summary>
		internal static void SetStoreAssets(IStoreAssets storeAssets)
		{
			goods.Clear();
			VirtualGood[] given = storeAssets != null ? storeAssets.GetGoods() : null;
			if (given != null)
			{
				foreach (VirtualGood good in given)
				{
					if (good != null)
						goods.Add(good);
				}
			}
		}

		/// <summary>The good sold on the market under this product id; throws VirtualItemNotFoundException when there is none.</summary>
		public static VirtualGood GetPurchasableItemWithProductId(string productId)
		{
			foreach (VirtualGood good in goods)
			{
				PurchaseWithMarket market = good.PurchaseType as PurchaseWithMarket;
				if (market != null && market.MarketItem != null && market.MarketItem.ProductId == productId)
					return good;
			}
			throw new VirtualItemNotFoundException("ProductId", productId);
		}
	}

	/// <summary>No good answers to that id.</summary>
	public class VirtualItemNotFoundException : Exception
	{
		public VirtualItemNotFoundException(string lookupBy, string lookupVal)
			: base("Virtual item was not found when searching with " + lookupBy + "=" + lookupVal)
		{
		}
	}
}
