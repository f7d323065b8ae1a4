// Stand-in for Soomla's StoreEvents: the store's static events.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// Events the store raises.
	/// </summary>
	public static class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
	}
}
