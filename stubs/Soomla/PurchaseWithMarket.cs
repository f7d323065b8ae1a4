// Stand-in for Soomla's PurchaseWithMarket: a price in money; the billing stand-in answers unpaid.
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// A price paid with money through the market. There is no billing here: the purchase is
	/// cancelled, unless <see cref="SoomlaStore.MarketPays"/> is set, when it is paid at once.
	/// </summary>
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}

		internal override void Buy(string payload)
		{
			if (!SoomlaStore.MarketPays)
			{
				StoreEvents.OnMarketPurchaseCancelled(AssociatedItem);
				return;
			}

			AssociatedItem.Give(1);
			StoreEvents.OnMarketPurchase(AssociatedItem, payload, new Dictionary<string, string>());
			StoreEvents.OnItemPurchased(AssociatedItem, payload);
		}

		internal override bool CanAfford()
		{
			return true;
		}
	}
}
