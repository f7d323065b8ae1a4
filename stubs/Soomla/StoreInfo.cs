// Stand-in for Soomla's StoreInfo: the registered catalogue, looked up by item id.
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// The catalogue registered by <see cref="SoomlaStore.Initialize"/>.
	/// </summary>
	public static class StoreInfo
	{
		private static readonly Dictionary<string, VirtualItem> m_Items = new Dictionary<string, VirtualItem>();

		/// <summary>
		/// The registered instance with this id; throws VirtualItemNotFoundException for an unknown id.
		/// </summary>
		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			if (!m_Items.TryGetValue(itemId, out item))
				throw new VirtualItemNotFoundException("itemId", itemId);
			return item;
		}

		/// <summary>
		/// Replaces the catalogue with the one of the assets.
		/// </summary>
		internal static void SetStoreAssets(IStoreAssets storeAssets)
		{
			m_Items.Clear();
			foreach (VirtualCurrency currency in storeAssets.GetCurrencies())
				m_Items[currency.ItemId] = currency;
			foreach (VirtualGood good in storeAssets.GetGoods())
				m_Items[good.ItemId] = good;
			foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
				m_Items[pack.ItemId] = pack;
		}
	}
}
