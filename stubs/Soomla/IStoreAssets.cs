// Stand-in for Soomla's IStoreAssets: the catalogue a game hands to SoomlaStore.Initialize.
namespace Soomla.Store
{
	/// <summary>
	/// The store's catalogue: currencies, goods and currency packs.
	/// </summary>
	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}
}
