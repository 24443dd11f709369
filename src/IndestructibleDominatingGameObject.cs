/*
 * Keeps one persistent object that drives ad and session plugins across level loads. Awake forces
 * one garbage collection per process, subscribes handlers to the video ad plugin's events, starts
 * prefetching and requests an interstitial. It then destroys itself if another instance exists.
 * The handlers maintain isRegistered, isReady and isPlaying, which PlayVideoAd checks before
 * playing a video ad, falling back to an interstitial otherwise. Update periodically renews the
 * interstitial cache, and OnDisable removes the handlers added in Awake.
 */
using UnityEngine;
using System.Collections;

public class IndestructibleDominatingGameObject : MonoBehaviour
{
	/// <summary>
	/// Being static, this flag survives across instances and level loads, so only the first Awake
	/// allocates and collects.
	/// </summary>
	private static bool gcWasForced = false;

	private bool isDominatingGameObject = false;
	private byte[,,] mTemp;
	
	private bool isRegistered = false;
	private bool isPlaying = false;
	private bool isPrefetching = false;
	private bool isReady = false;

	private bool skipNext = false;

	private int framesSinceCacheCheck = 0;
	
	public bool IsDominatingGameObject
	{
		get { return isDominatingGameObject; }
	}

	/// <summary>
	/// StartCoroutine runs this up to its yield at once, so the array is dropped and collected
	/// inside the Awake that started it.
	/// </summary>
	IEnumerator Unload()
	{
		// drop our temporary buffer and then force a GC
		mTemp = null;
		System.GC.Collect();
		yield return null;
	}
	
	void Start()
	{
		// this attaches the JNI Native app code to the mono VM
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJNI.AttachCurrentThread();
		}
		
		GANSdkPlugin.EnableLogging(false);
		if (Application.platform == RuntimePlatform.Android)
		{			
			GANSdkPlugin.registerWithPublisherID( "YOUR_GAN_PUBLISHER_ID" );
		}

		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false, false);

		ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
		ChartboostAndroid.cacheInterstitial();
	}

	void Update()
	{
		this.framesSinceCacheCheck++;
		// This counts frames, not time. After more than 20 * 60 = 1200 frames, it requests an
		// interstitial only if none is cached, then restarts the count.
		if (this.framesSinceCacheCheck > 20 * 60)
		{
			if (!ChartboostAndroid.hasCachedInterstitial())
			{
				ChartboostAndroid.cacheInterstitial();
			}
			this.framesSinceCacheCheck = 0;
		}
	}
	
	void Awake()
	{
		// force a garbage collection only once (on the first start)
		if (!gcWasForced)
		{
			// Allocates 1024 * 1024 * 20 = 20,971,520 bytes just before Unload releases them.
			mTemp = new byte[1024, 1024, 20];
			gcWasForced = true;
			StartCoroutine(Unload());
		}

		GANSdkPlugin.onAdvertisingSetupFailed				+= OnAdvertisingSetupFailed;
		GANSdkPlugin.onAdvertisingSetupFinished				+= OnAdvertisingSetupFinished;
		
		GANSdkPlugin.onAdvertisingWillShow					+= OnAdvertisingWillShow;
		GANSdkPlugin.onAdvertisingPrefetchingDidComplete	+= OnAdvertisingPrefetchingDidComplete;
		GANSdkPlugin.onAdvertisingNotAvailable				+= OnAdvertisingNotAvailable;
		GANSdkPlugin.onAdvertisingIsReadyToPlay				+= OnAdvertisingIsReadyToPlay;
		GANSdkPlugin.onAdvertisingEventTracked				+= OnAdvertisingEventTracked;
		GANSdkPlugin.onAdvertisingFailedToLoad				+= OnAdvertisingFailedToLoad;
		GANSdkPlugin.onAdvertisingDidHide					+= OnAdvertisingDidHide;
		GANSdkPlugin.onAdvertisingClicked					+= OnAdvertisingClicked;

		GANSdkPlugin.startPrefetch();
		isPrefetching = true;

		ChartboostAndroid.cacheInterstitial();

		// Runs after subscribing, so a duplicate destroyed here has its handlers removed again by
		// OnDisable.
		ControlExisting();
	}

	public void PlayVideoAd()
	{
		// All three flags must hold. isPlaying stays set until DidHide, NotAvailable or
		// FailedToLoad clears it, so a second call meanwhile shows an interstitial instead.
		if (isRegistered && !isPlaying && isReady)
		{
			isPlaying = true;
			Debug.Log("GAN: PlayingAd");
			GANSdkPlugin.playAdvertising();
		}
		else
			ChartboostAndroid.showInterstitial();
	}
	
	void OnDisable()
	{
		Debug.Log ("C#: Disabling and removing GANSdk Events");
		GANSdkPlugin.onAdvertisingSetupFailed				-= OnAdvertisingSetupFailed;
		GANSdkPlugin.onAdvertisingSetupFinished				-= OnAdvertisingSetupFinished;
		
		GANSdkPlugin.onAdvertisingWillShow					-= OnAdvertisingWillShow;
		GANSdkPlugin.onAdvertisingPrefetchingDidComplete	-= OnAdvertisingPrefetchingDidComplete;
		GANSdkPlugin.onAdvertisingNotAvailable				-= OnAdvertisingNotAvailable;
		GANSdkPlugin.onAdvertisingIsReadyToPlay				-= OnAdvertisingIsReadyToPlay;
		GANSdkPlugin.onAdvertisingEventTracked				-= OnAdvertisingEventTracked;
		GANSdkPlugin.onAdvertisingFailedToLoad				-= OnAdvertisingFailedToLoad;
		GANSdkPlugin.onAdvertisingDidHide					-= OnAdvertisingDidHide;
		GANSdkPlugin.onAdvertisingClicked					-= OnAdvertisingClicked;
	}

	private void ControlExisting()
	{
		// if this is the only instance, keep the GameObject alive between level loads
		if (FindObjectsOfType(typeof(IndestructibleDominatingGameObject)).Length <= 1)
		{
			DontDestroyOnLoad(gameObject);
			this.isDominatingGameObject = true;
		}

		// if there's a prior instance when loading the startup level, don't keep this one alive
		if (!this.isDominatingGameObject)
		{
			DestroyImmediate(this.gameObject);
		}
	}

	//### GAN ###

	public void OnAdvertisingSetupFailed()
	{
		// Each failure clears both flags and, on Android, registers again, so repeated failures
		// keep retrying.
		isRegistered = false;
		isReady = false;
		if (Application.platform == RuntimePlatform.Android)
		{			
			GANSdkPlugin.registerWithPublisherID( "YOUR_GAN_PUBLISHER_ID" );
		}
	}

	public void OnAdvertisingSetupFinished()
	{
		// Registration alone does not allow playing; isReady comes from prefetch completion or the
		// ready-to-play event.
		isRegistered = true;
		Debug.Log ("GAN: OnAdvertisingSetupFinished: YOUR_GAN_PUBLISHER_ID");
	}

	public void OnAdvertisingWillShow()
	{
		Debug.Log ("GAN: OnAdvertisingWillShow");
	}

	public void OnAdvertisingPrefetchingDidComplete()
	{
		isPrefetching = false;
		isReady = true;
		Debug.Log ("GAN: OnAdvertisingPrefetchingDidComplete");
	}

	public void OnAdvertisingNotAvailable()
	{
		isPlaying = false;
		isPrefetching = false;
		isReady = false;

		Debug.Log ("GAN: OnAdvertisingNotAvailable");
	}

	public void OnAdvertisingIsReadyToPlay()
	{
		isReady = true;
		Debug.Log ("GAN: OnAdvertisingIsReadyToPlay");
	}

	public void OnAdvertisingEventTracked(string eventName)
	{
		Debug.Log ("GAN: OnAdvertisingEventTracked: " + eventName);
	}

	public void OnAdvertisingFailedToLoad()
	{
		isPlaying = false;
		isPrefetching = false;
		isReady = false;
		Debug.Log ("GAN: OnAdvertisingFailedToLoad");
	}

	public void OnAdvertisingDidHide()
	{
		// isReady is left unchanged here, so the next PlayVideoAd can play again without a new
		// ready event.
		isPlaying = false;
		isPrefetching = false;
		Debug.Log ("GAN: OnAdvertisingDidHide");
	}

	public void OnAdvertisingClicked()
	{
		Debug.Log ("GAN: OnAdvertisingClicked");
	}

	//### GAN ###
}
