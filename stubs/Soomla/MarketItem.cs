// Stand-in for Soomla's MarketItem: a market product with its price.
using System.Globalization;

namespace Soomla.Store
{
	/// <summary>
	/// A product of the market (the platform's billing), with its price in dollars.
	/// </summary>
	public class MarketItem
	{
		public double Price;

		/// <summary>
		/// The price as the market shows it, e.g. "$0.99".
		/// </summary>
		public string MarketPriceAndCurrency;

		public MarketItem(string productId, double price)
		{
			Price = price;
			MarketPriceAndCurrency = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}
}
