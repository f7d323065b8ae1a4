// Stand-in for Soomla's VirtualCurrency: a currency whose balance changes raise StoreEvents.OnCurrencyBalanceChanged.
namespace Soomla.Store
{
	/// <summary>
	/// A currency of the game.
	/// </summary>
	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}

		protected override void OnBalanceChanged(int balance, int amountAdded)
		{
			StoreEvents.OnCurrencyBalanceChanged(this, balance, amountAdded);
		}
	}
}
