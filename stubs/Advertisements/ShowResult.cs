// Stand-in for Unity Ads' ShowResult: how an ad ended.
namespace UnityEngine.Advertisements
{
	/// <summary>
	/// How an ad ended.
	/// </summary>
	public enum ShowResult
	{
		Finished,
	}
}
