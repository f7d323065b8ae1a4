// Stand-in for Soomla's PurchaseWithVirtualItem: a price paid with an amount of another item.
namespace Soomla.Store
{
	/// <summary>
	/// A price paid with an amount of another item (a currency).
	/// </summary>
	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;

		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}

		/// <summary>
		/// Takes the price and gives the item; throws InsufficientFundsException when the balance is short.
		/// </summary>
		internal override void Buy(string payload)
		{
			VirtualItem target = StoreInfo.GetItemByItemId(TargetItemId);
			if (target.GetBalance() < Amount)
				throw new InsufficientFundsException(TargetItemId);

			target.Take(Amount);
			AssociatedItem.Give(1);
			StoreEvents.OnItemPurchased(AssociatedItem, payload);
		}

		internal override bool CanAfford()
		{
			return StoreInfo.GetItemByItemId(TargetItemId).GetBalance() >= Amount;
		}
	}
}
