// Stand-in for Soomla's PurchasableVirtualItem: an item bought in the way its PurchaseType says.
namespace Soomla.Store
{
	/// <summary>
	/// An item that can be bought, for money or for another item.
	/// </summary>
	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
			PurchaseType.AssociatedItem = this;
		}
	}
}
