// Stand-in for Soomla's StoreInventory: balances and purchases by item id.
namespace Soomla.Store
{
	/// <summary>
	/// Balances and purchases of the registered items, by item id.
	/// </summary>
	public static class StoreInventory
	{
		public static int GetItemBalance(string itemId)
		{
			return StoreInfo.GetItemByItemId(itemId).GetBalance();
		}

		public static void GiveItem(string itemId, int amount)
		{
			StoreInfo.GetItemByItemId(itemId).Give(amount);
		}

		/// <summary>
		/// Whether the player can pay the item's price now; a market price always can.
		/// </summary>
		public static bool CanAfford(string itemId)
		{
			return ((PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId)).PurchaseType.CanAfford();
		}

		/// <summary>
		/// Buys the item: pays its price and gives it, raising OnItemPurchased; a market purchase is
		/// cancelled unless <see cref="SoomlaStore.MarketPays"/>.
		/// </summary>
		public static void BuyItem(string itemId)
		{
			((PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId)).PurchaseType.Buy("");
		}
	}
}
