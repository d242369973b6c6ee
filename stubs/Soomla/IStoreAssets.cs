// Stand-in for Soomla's IStoreAssets: what the game gives the store at initialisation (its goods).
namespace Soomla.Store
{
	/// <summary>The store's content, written by the game and handed to SoomlaStore.Initialize.</summary>
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();
	}
}
