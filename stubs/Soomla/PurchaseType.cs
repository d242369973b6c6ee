// Stand-in for Soomla's purchase types (PurchaseType, PurchaseWithMarket, MarketItem): how a good is paid for, held only.
namespace Soomla.Store
{
	/// <summary>How a good is paid for.</summary>
	public abstract class PurchaseType
	{
	}

	/// <summary>Paid with real money on the market (here: never completed).</summary>
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}

		public PurchaseWithMarket(MarketItem marketItem)
		{
			MarketItem = marketItem;
		}
	}

	/// <summary>A product of the market: its id and price.</summary>
	public class MarketItem
	{
		public string ProductId;
		public double Price;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}
}
