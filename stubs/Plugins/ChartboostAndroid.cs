// Stand-in for the Chartboost Android SDK bridge (third-party plugin): a plain stand-in that prints the call
// and holds whether an interstitial is cached (cacheInterstitial caches one, showInterstitial shows and uses it up).

public static class ChartboostAndroid
{
	static bool cached;

	public static void init(string appId, string appSignature, bool a)
	{
		System.Console.WriteLine("ChartboostAndroid.init(" + appId + ", " + appSignature + ", " + a + ")");
	}

	public static void cacheInterstitial()
	{
		cached = true;
		System.Console.WriteLine("ChartboostAndroid.cacheInterstitial()");
	}

	public static bool hasCachedInterstitial()
	{
		System.Console.WriteLine("ChartboostAndroid.hasCachedInterstitial() " + cached);
		return cached;
	}

	public static void showInterstitial()
	{
		System.Console.WriteLine("ChartboostAndroid.showInterstitial() " + (cached ? "shown" : "none cached"));
		cached = false;
	}
}
