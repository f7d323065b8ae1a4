// Stand-in for Unity Ads' Advertisement: ready after Initialize; Show reports the ad as watched.
namespace UnityEngine.Advertisements
{
	/// <summary>
	/// Unity Ads. After Initialize an ad is always ready, and showing one finishes at once.
	/// </summary>
	public static class Advertisement
	{
		private static bool m_IsInitialized;

		public static bool isInitialized
		{
			get { return m_IsInitialized; }
		}

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string appId)
		{
			m_IsInitialized = true;
		}

		public static bool IsReady()
		{
			return m_IsInitialized;
		}

		/// <summary>
		/// Shows an ad of the placement (null: the default one); reports Finished to the callback.
		/// </summary>
		public static void Show(string placementId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}
	}
}
