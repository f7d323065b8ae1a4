// Stand-in for Soomla's VirtualItem: an item of the catalogue whose balance is kept in KeyValueStorage.
namespace Soomla.Store
{
	/// <summary>
	/// An item of the store's catalogue. Its balance persists in <see cref="KeyValueStorage"/> under
	/// "soomla.balance." and the item id.
	/// </summary>
	public abstract class VirtualItem
	{
		private const string BALANCE_KEY_PREFIX = "soomla.balance.";

		public string Name;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			ItemId = itemId;
		}

		public virtual int GetBalance()
		{
			string value = KeyValueStorage.GetValue(BALANCE_KEY_PREFIX + ItemId);
			return value == null ? 0 : int.Parse(value);
		}

		/// <summary>
		/// Adds to the balance; returns the new balance.
		/// </summary>
		public virtual int Give(int amount)
		{
			return SetBalance(GetBalance() + amount, amount);
		}

		/// <summary>
		/// Takes from the balance, never below zero; returns the new balance.
		/// </summary>
		public virtual int Take(int amount)
		{
			int balance = GetBalance();
			if (amount > balance)
				amount = balance;
			return SetBalance(balance - amount, -amount);
		}

		/// <summary>
		/// Sets the balance; returns it.
		/// </summary>
		public virtual int ResetBalance(int balance)
		{
			return SetBalance(balance, 0);
		}

		/// <summary>
		/// Raised after each change of the balance.
		/// </summary>
		protected virtual void OnBalanceChanged(int balance, int amountAdded)
		{
		}

		private int SetBalance(int balance, int amountAdded)
		{
			KeyValueStorage.SetValue(BALANCE_KEY_PREFIX + ItemId, balance.ToString());
			OnBalanceChanged(balance, amountAdded);
			return balance;
		}
	}
}
