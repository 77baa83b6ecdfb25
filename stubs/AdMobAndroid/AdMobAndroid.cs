// Stand-in for the Android ad plug-in (AdMobAndroid): there is no ad network here, so a requested
// interstitial ends, on the next frame, in AdMobAndroidManager.interstitialFailedToReceiveAdEvent.
public class AdMobAndroid
{
#region Commands
	public static void setTestDevices(string[] testDevices)
	{
	}

	public static void requestInterstital(string adUnitId)
	{
		AdMobAndroidManager.FailNextFrame("No ad network on this machine");
	}

	public static void displayInterstital()
	{
	}
#endregion
}
