// Stand-in for Soomla's VirtualCurrencyPack: buying it gives an amount of a currency.
namespace Soomla.Store
{
	/// <summary>
	/// A pack of currency. It has no balance of its own: giving it gives its currency amount.
	/// </summary>
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}

		public override int GetBalance()
		{
			return 0;
		}

		public override int Give(int amount)
		{
			StoreInfo.GetItemByItemId(CurrencyItemId).Give(amount * CurrencyAmount);
			return 0;
		}

		public override int Take(int amount)
		{
			StoreInfo.GetItemByItemId(CurrencyItemId).Take(amount * CurrencyAmount);
			return 0;
		}

		public override int ResetBalance(int balance)
		{
			return 0;
		}
	}
}
