// Stand-in for Soomla's VirtualGood: a good the player owns a number of.
namespace Soomla.Store
{
	/// <summary>
	/// A good of the catalogue.
	/// </summary>
	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}
}
