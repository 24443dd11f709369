/// <summary>
/// The GAN SDK callbacks, called by name from the native side (UnitySendMessage).
/// </summary>
public interface IGANSdkEvents
{
	void OnAdvertisingSetupFailed();
	void OnAdvertisingSetupFinished();
	void OnAdvertisingWillShow();
	void OnAdvertisingPrefetchingDidComplete();
	void OnAdvertisingNotAvailable();
	void OnAdvertisingIsReadyToPlay();
	void OnAdvertisingEventTracked(string eventName);
	void OnAdvertisingFailedToLoad();
	void OnAdvertisingDidHide();
	void OnAdvertisingClicked();
}
