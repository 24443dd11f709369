// Stand-in for the Flurry Android SDK bridge (third-party plugin): a plain stand-in that prints the call.

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool a, bool b, bool c)
	{
		System.Console.WriteLine("FlurryAndroid.onStartSession(" + apiKey + ", " + a + ", " + b + ", " + c + ")");
	}
}
