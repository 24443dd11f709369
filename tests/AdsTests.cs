/*
 * Tests drive the ads object IndestructibleDominatingGameObject and the GANSdkPlugin callback
 * receiver through the engine stub. Each test reads the printed output, because the bridges, the
 * SDK classes and Debug each print a line per call. Every test starts with Engine.Reset and sets
 * the platform before creating objects. It makes the "GANSdk" receiver before the ads object and
 * runs one frame so the SDKs start. Native answers are imitated with SendMessage by callback name,
 * and Play turns PlayVideoAd's output into "video" or "interstitial".
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The ads: IndestructibleDominatingGameObject with GANSdkPlugin (the callback receiver, named "GANSdk"
// as the handler), the GAN bridges and the Flurry/Chartboost stand-ins.
public class AdsTests
{
	// What the action printed (the stand-ins and Debug print one line a call).
	static string Out(System.Action action)
	{
		// Console.Out is swapped for a StringWriter and restored in finally, so output goes back
		// to the real console even when the action throws.
		TextWriter old = System.Console.Out;
		StringWriter writer = new StringWriter();
		System.Console.SetOut(writer);
		try { action(); }
		finally { System.Console.SetOut(old); }
		return writer.ToString();
	}

	/// <summary>
	/// The object's name "GANSdk" is the handler name the Android bridge passes on
	/// (registerWithPublisherID(..., GANSdk)) and the name GANSDKPluginNotAvailable answers; under
	/// any other name its answers reach nobody.
	/// </summary>
	static GameObject Gan()
	{
		GameObject gan = new GameObject("GANSdk");
		gan.AddComponent<GANSdkPlugin>();
		return gan;
	}

	static IndestructibleDominatingGameObject Ads()
	{
		return new GameObject("Ads").AddComponent<IndestructibleDominatingGameObject>();
	}

	static string Play(IndestructibleDominatingGameObject ads)
	{
		string printed = Out(ads.PlayVideoAd);
		// The two flags must differ: exactly one of a video play ("playAdvertising") or an
		// interstitial show must be printed, and both or neither fails the test.
		Assert.NotEqual(printed.Contains("playAdvertising"), printed.Contains("ChartboostAndroid.showInterstitial"));
		return printed.Contains("playAdvertising") ? "video" : "interstitial";
	}

	/// <summary>
	/// The second object's component destroys that object as soon as it is added, with no frame
	/// run, and the first one is kept across level loads.
	/// </summary>
	[Fact]
	public void FirstSurvivesLevelLoadsAndALaterCopyDestroysItselfAtOnce()
	{
		Engine.Reset();
		IndestructibleDominatingGameObject first = Ads();
		GameObject copy = new GameObject("Ads");
		copy.AddComponent<IndestructibleDominatingGameObject>();

		Assert.True(first.IsDominatingGameObject);
		// Reads the GameObject's private dontDestroyOnLoad field by reflection to check the flag
		// on the first object.
		Assert.True((bool)typeof(GameObject).GetField("dontDestroyOnLoad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(first.gameObject));
		// Uses the overloaded == so the destroyed copy compares equal to null.
		Assert.True(copy == null);
		// The copy took its handlers with it and never started the SDKs.
		GameObject gan = Gan();
		// Splitting on the text gives one more piece than it has matches, so 2 means exactly one
		// handler printed the callback and the copy left no second one behind.
		Assert.Equal(2, Out(() => gan.SendMessage("OnAdvertisingWillShow")).Split("GAN: OnAdvertisingWillShow").Length);
		// Likewise, only one session start is printed during the first frame, so the copy never
		// ran its start-up.
		Assert.Equal(2, Out(() => Engine.Frame(1f / 60f)).Split("FlurryAndroid.onStartSession").Length);
	}

	[Fact]
	public void SdksStartOnDesktopAndOnAndroid()
	{
		// The default platform after Reset is not Android, so start-up goes through
		// GANSDKPluginNotAvailable and registration is never printed, while the interstitial is
		// already cached.
		Engine.Reset();
		Gan();
		Ads();
		string desktop = Out(() => Engine.Frame(1f / 60f));
		Assert.Contains("FlurryAndroid.onStartSession(YOUR_FLURRY_API_KEY, False, False, False)", desktop);
		Assert.Contains("ChartboostAndroid.init(YOUR_CHARTBOOST_APP_ID, YOUR_CHARTBOOST_APP_SIGNATURE, True)", desktop);
		Assert.Contains("GANSDKPluginNotAvailable.EnableLogging", desktop);
		Assert.DoesNotContain("registerWithPublisherID", desktop);
		Assert.True(ChartboostAndroid.hasCachedInterstitial());

		Engine.Reset();
		// The platform is set before the objects exist and before the first frame, so the start-up
		// output comes through the Android bridge: AttachCurrentThread first, then the CallStatic
		// lines.
		Engine.SetPlatform(RuntimePlatform.Android);
		Gan();
		Ads();
		string android = Out(() => Engine.Frame(1f / 60f));
		Assert.Contains("AndroidJNI.AttachCurrentThread()", android);
		Assert.Contains("CallStatic EnableLogging(False)", android);
		Assert.Contains("CallStatic registerWithPublisherID(YOUR_GAN_PUBLISHER_ID, GANSdk)", android);
	}

	[Fact]
	public void UsedUpInterstitialIsCachedAgainAfterTwentySeconds()
	{
		Engine.Reset();
		IndestructibleDominatingGameObject ads = Ads();
		Engine.Frame(1f / 60f);
		// No "GANSdk" receiver exists here, so no video can be registered and Play falls back to
		// the interstitial, which uses up the cache.
		Assert.Equal("interstitial", Play(ads));
		Assert.False(ChartboostAndroid.hasCachedInterstitial());
		// At 19 s after the show the cache is still empty, and by 20.5 s it is back, which
		// brackets the twenty seconds.
		Engine.Run(19f);
		Assert.False(ChartboostAndroid.hasCachedInterstitial());
		Engine.Run(1.5f);
		Assert.True(ChartboostAndroid.hasCachedInterstitial());
	}

	[Fact]
	public void PlayVideoAdPlaysTheRegisteredReadyVideoElseTheInterstitial()
	{
		Engine.Reset();
		Engine.SetPlatform(RuntimePlatform.Android);
		GameObject gan = Gan();
		IndestructibleDominatingGameObject ads = Ads();
		Engine.Frame(1f / 60f);
		// Before any callback nothing is registered or ready, so the interstitial plays; after
		// both messages arrive the video plays.
		Assert.Equal("interstitial", Play(ads));
		gan.SendMessage("OnAdvertisingSetupFinished");
		gan.SendMessage("OnAdvertisingIsReadyToPlay");
		Assert.Equal("video", Play(ads));
	}

	[Fact]
	public void GanCallbacksSetTheStatePlayVideoAdChoosesOn()
	{
		Engine.Reset();
		Engine.SetPlatform(RuntimePlatform.Android);
		GameObject gan = Gan();
		IndestructibleDominatingGameObject ads = Ads();
		Engine.Frame(1f / 60f);
		// Readiness and registration are tracked separately, and a video needs both.
		gan.SendMessage("OnAdvertisingIsReadyToPlay");
		Assert.Equal("interstitial", Play(ads));	// ready, not registered
		gan.SendMessage("OnAdvertisingSetupFinished");
		Assert.Equal("video", Play(ads));
		Assert.Equal("interstitial", Play(ads));	// still playing
		gan.SendMessage("OnAdvertisingDidHide");
		Assert.Equal("video", Play(ads));			// ready stays set
		// NotAvailable clears readiness, PrefetchingDidComplete sets it again, and FailedToLoad
		// clears it again.
		gan.SendMessage("OnAdvertisingNotAvailable");
		Assert.Equal("interstitial", Play(ads));
		gan.SendMessage("OnAdvertisingPrefetchingDidComplete");
		Assert.Equal("video", Play(ads));
		gan.SendMessage("OnAdvertisingFailedToLoad");
		Assert.Equal("interstitial", Play(ads));
		// Readiness is set again, then SetupFailed prints a new registerWithPublisherID call and
		// leaves the ads unregistered, so the next Play still falls back.
		gan.SendMessage("OnAdvertisingIsReadyToPlay");
		Assert.Contains("registerWithPublisherID", Out(() => gan.SendMessage("OnAdvertisingSetupFailed")));
		Assert.Equal("interstitial", Play(ads));	// registration failed
	}

	/// <summary>
	/// No frame is run here, so the handlers answer before any Start. Each of the eight callbacks
	/// without an argument prints "GAN: " and its name, and EventTracked adds its argument after a
	/// colon.
	/// </summary>
	[Fact]
	public void EachNativeCallbackRaisesItsEventUntilTheSubscriberIsDisabled()
	{
		Engine.Reset();
		GameObject gan = Gan();
		IndestructibleDominatingGameObject ads = Ads();
		string[] logged = { "WillShow", "PrefetchingDidComplete", "NotAvailable", "IsReadyToPlay", "FailedToLoad", "DidHide", "Clicked", "SetupFinished" };
		foreach (string name in logged)
			Assert.Contains("GAN: OnAdvertising" + name, Out(() => gan.SendMessage("OnAdvertising" + name)));
		Assert.Contains("GAN: OnAdvertisingEventTracked: level1", Out(() => gan.SendMessage("OnAdvertisingEventTracked", "level1")));

		// After the ads object is deactivated, every callback prints nothing at all, so the check
		// is for empty output and not merely for a missing line.
		ads.gameObject.active = false;
		foreach (string name in logged)
			Assert.Equal("", Out(() => gan.SendMessage("OnAdvertising" + name)));
		Assert.Equal("", Out(() => gan.SendMessage("OnAdvertisingEventTracked", "level1")));
	}

	[Fact]
	public void PluginCallsReachThePlatformsBridgeWithTheHandlersName()
	{
		Engine.Reset();
		Engine.SetPlatform(RuntimePlatform.Android);
		Gan();
		System.Action calls = () =>
		{
			// On Android each static GANSdkPlugin call is forwarded to the Android bridge with the
			// receiver's name "GANSdk", and nothing comes from GANSDKPluginNotAvailable.
			GANSdkPlugin.registerWithPublisherID("pub");
			GANSdkPlugin.startPrefetch();
			GANSdkPlugin.playAdvertising();
			GANSdkPlugin.clearCache();
			GANSdkPlugin.EnableLogging(true);
		};
		string android = Out(calls);
		Assert.Contains("registerWithPublisherID(pub, GANSdk)", android);
		Assert.DoesNotContain("NotAvailable", android);

		// Only the platform changes and the objects stay, yet the same calls now reach
		// GANSDKPluginNotAvailable and none reach CallStatic, so the bridge is chosen on each
		// call.
		Engine.SetPlatform(RuntimePlatform.WindowsPlayer);
		string desktop = Out(calls);
		foreach (string name in new[] { "registerWithPublisherID", "startPrefetch", "playAdvertising", "clearCache", "EnableLogging" })
			Assert.Contains("GANSDKPluginNotAvailable." + name, desktop);
		Assert.DoesNotContain("CallStatic", desktop);
	}

	[Fact]
	public void AndroidBridgeCallsTheJavaClassByMethodName()
	{
		// Reset leaves a non-Android platform, yet the Android bridge still prints its CallStatic
		// lines on the Java class, so this bridge does not check the platform itself.
		Engine.Reset();
		string printed = Out(() =>
		{
			GANSDKPluginAndroid.registerWithPublisherID("pub", "Handler");
			GANSDKPluginAndroid.startPrefetch();
			GANSDKPluginAndroid.playAdvertising();
			GANSDKPluginAndroid.clearCache();
			GANSDKPluginAndroid.EnableLogging(true);
		});
		string java = "com.gan.unitysdk.GANSdkUnity.CallStatic ";
		foreach (string call in new[] { "registerWithPublisherID(pub, Handler)", "startPrefetch()", "playAdvertising()", "clearCache()", "EnableLogging(True)" })
			Assert.Contains(java + call, printed);
	}

	[Fact]
	public void NotAvailableAnswersTheHandlerWithSetupFailedThenNotAvailable()
	{
		Engine.Reset();
		// Without a receiver named "GANSdk" the first block would get no answers either.
		Gan();
		List<string> got = new List<string>();
		System.Action failed = () => got.Add("setup failed");
		System.Action notAvailable = () => got.Add("not available");
		// The handlers go straight onto GANSdkPlugin's static events. They are removed in finally
		// because static events outlive the test and would keep these lambdas for later tests.
		GANSdkPlugin.onAdvertisingSetupFailed += failed;
		GANSdkPlugin.onAdvertisingNotAvailable += notAvailable;
		try
		{
			GANSDKPluginNotAvailable.registerWithPublisherID("pub", "GANSdk");
			GANSDKPluginNotAvailable.startPrefetch();
			GANSDKPluginNotAvailable.playAdvertising();
			GANSDKPluginNotAvailable.clearCache();
			// Four calls give three answers: registration gives setup failed, startPrefetch and
			// playAdvertising each give not available, and clearCache gives none.
			Assert.Equal(new[] { "setup failed", "not available", "not available" }, got);

			// An unknown handler name: no answers.
			got.Clear();
			GANSDKPluginNotAvailable.registerWithPublisherID("pub", "Nobody");
			GANSDKPluginNotAvailable.startPrefetch();
			Assert.Empty(got);
		}
		finally
		{
			GANSdkPlugin.onAdvertisingSetupFailed -= failed;
			GANSdkPlugin.onAdvertisingNotAvailable -= notAvailable;
		}
	}
}
