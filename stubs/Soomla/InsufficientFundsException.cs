// Stand-in for Soomla's InsufficientFundsException: thrown when a virtual price cannot be paid.
using System;

namespace Soomla.Store
{
	/// <summary>
	/// Thrown when the balance of the price item is below the price.
	/// </summary>
	public class InsufficientFundsException : Exception
	{
		public InsufficientFundsException(string itemId)
			: base("You tried to buy with itemId: " + itemId + " but you don't have enough funds to buy it.")
		{
		}
	}
}
