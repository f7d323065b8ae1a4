// Stand-in for Soomla's LifetimeVG: a good owned once, for good.
namespace Soomla.Store
{
	/// <summary>
	/// A good bought once and kept: its balance is 0 or 1.
	/// </summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}

		public override int Give(int amount)
		{
			int balance = GetBalance();
			return (amount > 0 && balance < 1) ? base.Give(1) : balance;
		}
	}
}
