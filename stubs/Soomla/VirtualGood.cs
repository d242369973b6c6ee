// Stand-in for Soomla's virtual goods (VirtualGood, LifetimeVG): ids, balance from StoreInventory, a Buy that never completes.
using UnityEngine;

namespace Soomla.Store
{
	/// <summary>A good sold in the store.</summary>
	public abstract class VirtualGood
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
			PurchaseType = purchaseType;
		}

		/// <summary>How the good is paid for (here: on the market).</summary>
		public PurchaseType PurchaseType { get; set; }

		/// <summary>How many the player owns: 0 unless a test set it (StoreInventory.SetBalanceForTest).</summary>
		public int GetBalance()
		{
			return StoreInventory.GetItemBalance(ItemId);
		}

		/// <summary>Starts a purchase that never completes: the store is unpaid, so the balance stays as it is.</summary>
		public void Buy(string payload)
		{
			PurchaseWithMarket market = PurchaseType as PurchaseWithMarket;
			string product = market != null && market.MarketItem != null ? market.MarketItem.ProductId : "(no market item)";
			Debug.Log("SOOMLA (stand-in): purchase of " + ItemId + " (" + product + ") not completed: the store is unpaid.");
		}
	}

	/// <summary>A good bought once and kept.</summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}
}
