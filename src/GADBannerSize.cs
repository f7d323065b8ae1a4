//Summary
//These are the descriptions of the banner sizes.
///Summary
	public enum GADBannerSize
	{
		/// <summary>
		/// Numbering starts at 1, so default(GADBannerSize) is not a named size.
		/// </summary>
		BANNER = 1,
		SMART_BANNER = 2,
		FULL_BANNER = 3,
		LEADERBOARD = 4,
		MEDIUM_RECTANGLE = 5
	}
