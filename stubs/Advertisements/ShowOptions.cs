// Stand-in for Unity Ads' ShowOptions: the callback told how an ad ended.
namespace UnityEngine.Advertisements
{
	/// <summary>
	/// Options of Advertisement.Show.
	/// </summary>
	public class ShowOptions
	{
		/// <summary>
		/// Called when the ad ends.
		/// </summary>
		public System.Action<ShowResult> resultCallback { get; set; }
	}
}
