// Stand-in for the Android ad plug-in (AdMobAndroid): the events the ad network answers with.
// A hidden persistent object raises the failure on the next frame.
using System;
using UnityEngine;

public class AdMobAndroidManager : MonoBehaviour
{
#region Events
	public static event Action interstitialReceivedAdEvent;
	public static event Action interstitialDismissingScreenEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;
#endregion

#region Properties
	private static AdMobAndroidManager instance;
	private string error;
#endregion

#region Commands
	internal static void FailNextFrame(string error)
	{
		if (!instance)
		{
			GameObject go = new GameObject("AdMobAndroidManager");
			instance = go.AddComponent<AdMobAndroidManager>();
			DontDestroyOnLoad(go);
		}
		instance.error = error;
	}
#endregion

#region Updaters
	void Update()
	{
		if (error != null)
		{
			string failure = error;
			error = null;
			if (interstitialFailedToReceiveAdEvent != null) interstitialFailedToReceiveAdEvent(failure);
		}
	}
#endregion
}
