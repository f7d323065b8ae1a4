// Stand-in for the Google Play OBB Downloader plug-in: not on Android, so there is nothing to download.
/// <summary>
/// Downloads the Android expansion file (OBB). This machine is not Android: RunningOnAndroid answers
/// false and the rest does nothing.
/// </summary>
public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainOBBPath(string expansionFilePath, int obbVersion)
	{
		return null;
	}

	public static int GetObbVersion()
	{
		return 0;
	}

	public static void FetchOBB()
	{
	}

	public static void DeleteOldObb()
	{
	}
}
