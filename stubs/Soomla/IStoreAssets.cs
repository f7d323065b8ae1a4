// Stand-in for Soomla's IStoreAssets: the catalogue a game hands to SoomlaStore.Initialize.
namespace Soomla.Store
{
	/// <summary>
	/// The store's catalogue: currencies, goods, currency packs and categories.
	/// </summary>
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}
}
