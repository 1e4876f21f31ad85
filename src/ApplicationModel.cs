/// <summary>
/// The game's shared state. Static fields keep their values from one scene to the next.
/// </summary>
public static class ApplicationModel
{
	// PlayerPrefs key of the no-ads purchase.
	public const string noAdsPurchasedKey = "NoAdsPurchased";
	public static bool removeAllAds;

	// The traced line is this part of the screen's width wide.
	public static float pathWidthFactor = 0.1f;

	// Seconds left over and tier (0 easy, 1 medium, 2 hard) of the last round.
	public static int lastGameLeftTime;
	public static int lastLevelToughNess;

	// A Help page opens with its demo first.
	public static bool isDemoRunning = true;
	public static bool isGameOver;
	// True while the Help pages are shown.
	public static bool isLaunchingHelp;
}
