using UnityEngine;

/// <summary>
/// Gansdk plugin.
/// Receives the native callbacks and forwards calls to the Android bridge.
/// </summary>
public class GANSdkPlugin : MonoBehaviour, IGANSdkEvents {

	// This must be static, because when we send an event, OnAdvertisingIsReadyToPlay() is called on the plugin's class. When not static, all variables would be cleared, and OnAdvertisingIsReadyToPlay() didn't work
	static string handlerName;
	
	//For an specifying plugin, you can subscribe to these events
	
	/// <summary>
	/// Raised when there is an error during setupAdvertising.
	/// </summary>
	public static event System.Action onAdvertisingSetupFailed;
	
	/// <summary>
	/// Raised when the advertising setup process is complete.
	/// </summary>
	public static event System.Action onAdvertisingSetupFinished;
	
    /// <summary>
    /// Raised when the cross promotion is about to play.
    /// </summary>
    public static event System.Action onAdvertisingWillShow;
    
		/// <summary>
		/// Raised when the prefetching operation has completed.
		/// </summary>
		public static event System.Action onAdvertisingPrefetchingDidComplete;
    
    /// <summary>
    /// Raised when there is no available cross promotion.
    /// </summary>
    public static event System.Action onAdvertisingNotAvailable;
	
    /// <summary>
    /// Raised when the cross promotion is ready to playAdvertising.
    /// </summary>
    public static event System.Action onAdvertisingIsReadyToPlay;

    /// <summary>
    /// Raised when a game event takes place.
    /// </summary>
		public static event System.Action<string> onAdvertisingEventTracked;

    /// <summary>
    /// Raised when there was an error loading the video.
    /// </summary>
    public static event System.Action onAdvertisingFailedToLoad;

    /// <summary>
    /// Raised when the cross promotion has finished playing.
    /// </summary>
    public static event System.Action onAdvertisingDidHide;

    /// <summary>
    /// Raised when the portfolio status bar is clicked on the video cross promotion.
    /// </summary>
    public static event System.Action onAdvertisingClicked;

	
	/// <summary>
	/// Each instance that awakens overwrites handlerName, so registration uses the name of
	/// whichever one awakened last.
	/// </summary>
	void Awake()
	{
		handlerName = name;
		
		Debug.Log("C#: GANSdkPlugin Awake: HandlerName" + handlerName);
		
		//When we have some callbacks, we want them to stick around
		DontDestroyOnLoad(this);
	}
	//The following are methods for Android listeners and subscribers, not for developers.
	
    public void OnAdvertisingSetupFailed()
	{
		// These receivers are looked up by method name, as the SendMessage calls in the stub show,
		// so renaming one stops its callback from arriving.
		if( onAdvertisingSetupFailed != null)
		{
			// Raising an event that has no subscribers would throw NullReferenceException, so
			// every callback below checks first.
			onAdvertisingSetupFailed();
		}
	}
	
	public void OnAdvertisingSetupFinished()
	{
		if( onAdvertisingSetupFinished != null )
		{
			onAdvertisingSetupFinished();
		}
	}
	
    public void OnAdvertisingWillShow()
	{
		// The events are static, so subscribers are reached without a reference to this object and
		// stay referenced until they unsubscribe.
		if( onAdvertisingWillShow != null)
		{
			onAdvertisingWillShow();
		}
	}

    public void OnAdvertisingPrefetchingDidComplete()
	{
		if( onAdvertisingPrefetchingDidComplete != null)
		{
			onAdvertisingPrefetchingDidComplete();
		}
	}

    public void OnAdvertisingNotAvailable()
	{
		if( onAdvertisingNotAvailable != null)
		{
			onAdvertisingNotAvailable();
		}
	}
	
    public void OnAdvertisingIsReadyToPlay()
	{	   
		if( onAdvertisingIsReadyToPlay != null )
		{
			onAdvertisingIsReadyToPlay();
		}
	}

	public void OnAdvertisingEventTracked(string eventName)
	{
		if( onAdvertisingEventTracked != null )
		{
			// eventName is passed to subscribers unchanged.
			onAdvertisingEventTracked(eventName);
		}
	}

    public void OnAdvertisingFailedToLoad()
    {
        if (onAdvertisingFailedToLoad != null)
        {
            onAdvertisingFailedToLoad();
        }
    }

    public void OnAdvertisingDidHide()
    {
        if (onAdvertisingDidHide != null)
        {
            onAdvertisingDidHide();
        }
    }

    public void OnAdvertisingClicked()
    {
        if (onAdvertisingClicked != null)
        {
            onAdvertisingClicked();
        }
    }
	
	//And here are the methods for subscribers started by Unity Users.	
	
	/// <summary>
	/// Registers GAN SDK with publisher identifier.
	/// </summary>
	/// <param name="publisherId">Publisher identifier.</param>
	public static void registerWithPublisherID( string publisherId )
    {
        // handlerName stays null until some GANSdkPlugin has run Awake, so call this only after
        // one exists in the scene.
        if (Application.platform == RuntimePlatform.Android) GANSDKPluginAndroid.registerWithPublisherID( publisherId, handlerName);
        else GANSDKPluginNotAvailable.registerWithPublisherID( publisherId, handlerName);
    }

	/// <summary>
	/// Download the next cross promotion video in the background.
	/// </summary>
	public static void startPrefetch()
    {
        if (Application.platform == RuntimePlatform.Android) GANSDKPluginAndroid.startPrefetch();
        else GANSDKPluginNotAvailable.startPrefetch();
    }

	/// <summary>
	/// Plays the cross promotion video if it is available.
	/// </summary>
	public static void playAdvertising()
    {
        if (Application.platform == RuntimePlatform.Android) GANSDKPluginAndroid.playAdvertising();
        else GANSDKPluginNotAvailable.playAdvertising();
    }

    /// <summary>
    ///  Clears the cache.
    /// </summary>
    public static void clearCache()
    {
        if (Application.platform == RuntimePlatform.Android) GANSDKPluginAndroid.clearCache();
        else GANSDKPluginNotAvailable.clearCache();
    }
	
	/// <summary>
	/// Enables or disables logging.
	///  Logging will print out diagnostic messages that can be used
    /// to ensure the Unity framework has been integrated properly.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public static void EnableLogging( bool enable ){
        if (Application.platform == RuntimePlatform.Android) GANSDKPluginAndroid.EnableLogging(enable);
        else GANSDKPluginNotAvailable.EnableLogging(enable);
    }
}
