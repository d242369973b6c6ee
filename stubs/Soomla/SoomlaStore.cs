// Stand-in for Soomla's SoomlaStore: takes the game's store assets; there is no billing service, so the service calls only log.
using UnityEngine;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		/// <summary>
		/// Not the real call's work: gives StoreInfo the goods of these assets (every balance stays as
		/// it is: 0 unless a test set it). The game's launcher calls it once, at start.
		/// </summary>
		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			Debug.Log("SOOMLA (stand-in): store initialised with " + StoreInfo.GoodsCount + " goods; no market here, purchases never complete.");
			return true;
		}

		public static void StartIabServiceInBg()
		{
			Debug.Log("SOOMLA (stand-in): StartIabServiceInBg: no billing service here.");
		}

		public static void StopIabServiceInBg()
		{
			Debug.Log("SOOMLA (stand-in): StopIabServiceInBg: no billing service here.");
		}

		public static void RestoreTransactions()
		{
			Debug.Log("SOOMLA (stand-in): RestoreTransactions: nothing to restore, the store is unpaid.");
		}
	}
}
