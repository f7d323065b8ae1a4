// Stand-in for Soomla's SoomlaStore: registers the catalogue; there is no billing service to start.
namespace Soomla.Store
{
	/// <summary>
	/// The store's entry point.
	/// </summary>
	public static class SoomlaStore
	{
		/// <summary>
		/// For tests only: when true, a market purchase is paid at once instead of cancelled.
		/// </summary>
		public static bool MarketPays = false;

		/// <summary>
		/// Registers the catalogue of the assets.
		/// </summary>
		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			return true;
		}

		public static void StartIabServiceInBg()
		{
		}

		public static void StopIabServiceInBg()
		{
		}
	}
}
