using Soomla.Store;

/// <summary>
/// A window that sells: shop rows hand it the purchase the player chose.
/// </summary>
public interface IShopOwner
{
	bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, VirtualGood IAPProductData = null);
}
