using UnityEngine;

/// <summary>
/// Gansdk plugin android.
/// Bridge to actual native methods.
/// </summary>
public class GANSDKPluginAndroid : MonoBehaviour {

    static AndroidJavaClass ganSdkUnity;

    static AndroidJavaClass GANSdkUnity
    {
		get
        {
			// The Java class is created on first use and cached for all later calls.
			if (ganSdkUnity == null)
            {
                Debug.Log("C#: Loading GANSdkUnity");
                ganSdkUnity = new AndroidJavaClass("com.gan.unitysdk.GANSdkUnity");
                if (ganSdkUnity == null)
                {
                    Debug.LogError("Unable to locate GANSdkUnity class");
                }
			}

			return ganSdkUnity;
		}
	}

	/// <summary>
	/// Registers GAN SDK with publisher identifier.
	/// </summary>
	/// <param name="publisherId">Publisher identifier.</param>
	public static void registerWithPublisherID( string publisherId, string handlerObjectName)
    {
		// Each call invokes a static Java method by name, so every string must match the native
		// method exactly. handlerObjectName is the GameObject name that GANSdkPlugin passes along
		// for callbacks.
		GANSdkUnity.CallStatic("registerWithPublisherID", publisherId, handlerObjectName);
    }

	/// <summary>
	/// Download the next cross promotion video in the background.
	/// </summary>
	public static void startPrefetch()
    {
        GANSdkUnity.CallStatic("startPrefetch");
    }

	/// <summary>
	/// Plays the cross promotion video if it is available.
	/// </summary>
	public static void playAdvertising()
    {
        GANSdkUnity.CallStatic("playAdvertising");
    }

    /// <summary>
    ///  Clears the cache.
    /// </summary>
    public static void clearCache()
    {
        GANSdkUnity.CallStatic("clearCache");
    }
	
	/// <summary>
	/// Enables or disables logging.
	///  Logging will print out diagnostic messages that can be used
    /// to ensure the Unity framework has been integrated properly.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public static void EnableLogging( bool enable ){
        GANSdkUnity.CallStatic("EnableLogging", enable );
    }
}
