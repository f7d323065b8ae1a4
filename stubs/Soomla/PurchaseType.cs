// Stand-in for Soomla's PurchaseType: how an item is paid for.
namespace Soomla.Store
{
	/// <summary>
	/// The way an item is paid for: with money on the market, or with another item.
	/// </summary>
	public abstract class PurchaseType
	{
		/// <summary>
		/// The item this price belongs to.
		/// </summary>
		public PurchasableVirtualItem AssociatedItem;

		/// <summary>
		/// Pays for the associated item and gives it, raising the store's events.
		/// </summary>
		internal abstract void Buy(string payload);

		/// <summary>
		/// Whether the player can pay the price now.
		/// </summary>
		internal abstract bool CanAfford();
	}
}
