// The game's settings. The ad IDs are filled in for a release build.
public static class PBProjectProperties
{
	public const string AppTitle = "Rat Maze";
	public const bool CheatMode = false;

	public const string AdMobBannerID = "";
	public const string AdMobInterstitialID = "";
	public const string AmazonAppID = "";
	public const string MoPubBannerID = "";
	public const string MoPubInterstitialID = "";
}
