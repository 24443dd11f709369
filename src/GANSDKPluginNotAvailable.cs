using UnityEngine;

/// <summary>
/// Gansdk plugin not available.
/// Built for the platforms than do not support GAN SDK
/// </summary>
public class GANSDKPluginNotAvailable : MonoBehaviour {

	private static GameObject handlerGameObject = null;

	/// <summary>
	/// Registers GAN SDK with publisher identifier.
	/// </summary>
	/// <param name="publisherId">Publisher identifier.</param>
	public static void registerWithPublisherID( string publisherId, string handlerObjectName)
    {
		// Every entry point logs an error, so calls made on an unsupported platform show up in the
		// console.
		Debug.LogError("C# GANSDKPluginNotAvailable.registerWithPublisherID");

		// The object found here is kept so later calls can reply to it. If registration never ran
		// or no object has this name, later calls send nothing.
		handlerGameObject = GameObject.Find( handlerObjectName );
		if( handlerGameObject != null ){
			// SendMessage defaults to RequireReceiver, so an object that lacks this method logs an
			// error.
			handlerGameObject.SendMessage("OnAdvertisingSetupFailed", "false");
		}
    }

	/// <summary>
	/// Download the next cross promotion video in the background.
	/// </summary>
	public static void startPrefetch()
    {
		Debug.LogError("C# GANSDKPluginNotAvailable.startPrefetch");

		if( handlerGameObject != null ){
			handlerGameObject.SendMessage("OnAdvertisingNotAvailable", "false");
		}
	}

	/// <summary>
	/// Plays the cross promotion video if it is available.
	/// </summary>
	public static void playAdvertising()
    {
		Debug.LogError("C# GANSDKPluginNotAvailable.playAdvertising");

		if( handlerGameObject != null ){
			handlerGameObject.SendMessage("OnAdvertisingNotAvailable", "false");
		}
	}

    /// <summary>
    ///  Clears the cache.
    /// </summary>
    public static void clearCache()
    {
		// clearCache and EnableLogging send no callback.
		Debug.LogError("C# GANSDKPluginNotAvailable.clearCache");
    }
	
	/// <summary>
	/// Enables or disables logging.
	///  Logging will print out diagnostic messages that can be used
    /// to ensure the Unity framework has been integrated properly.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public static void EnableLogging( bool enable ){
		Debug.LogError("C# GANSDKPluginNotAvailable.EnableLogging");
    }
}
