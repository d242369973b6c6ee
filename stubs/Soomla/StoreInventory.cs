// Stand-in for Soomla's StoreInventory: the balance of each good, 0 until a test sets it; nothing is ever bought here.
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreInventory
	{
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		/// <summary>How many of the good the player owns (0 unless a test set it).</summary>
		internal static int GetItemBalance(string itemId)
		{
			int balance;
			return itemId != null && balances.TryGetValue(itemId, out balance) ? balance : 0;
		}

		/// <summary>Not Soomla's: a test's own setting of a balance. Nothing else changes a balance.</summary>
		public static void SetBalanceForTest(string itemId, int balance)
		{
			balances[itemId] = balance;
		}
	}
}
