using UnityEngine;
using System.Collections;

/// <summary>
/// VD_AddsManager.
/// Adds manager.
/// It's a handler to show/hide adds.
/// </summary>
public class VD_AddsManager : VD_Manager
{
#region Properties
	public static VD_AddsManager Instance;

	// Mobile add internal properties.
	private bool interstitialAdReady;
	private bool interstitialAdFailed;
	private bool interstitialAdDismissed;
	private bool institialRequested;

	// Current level.
	protected VD_GameWorldManager gameWorldManager;
#endregion

#region Initializers
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}

	public void InitializeLevel()
	{
		if (gameWorldManager == null)
		{
			gameWorldManager = VD_GameWorldManager.Instance;
		}
		interstitialAdReady = false;
		interstitialAdFailed = false;
		interstitialAdDismissed = false;
		institialRequested = false;

		// Add test devices before checking ads.
		AdMobAndroid.setTestDevices( new string[] { "YOUR_TEST_DEVICE_ID" } );

		if (gameWorldManager.isDemo)
		{
			// Listen to all impression-related events
			AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
			AdMobAndroidManager.interstitialDismissingScreenEvent -= interstitialDismissingScreenEvent;
			AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
			AdMobAndroidManager.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
			AdMobAndroidManager.interstitialDismissingScreenEvent += interstitialDismissingScreenEvent;
			AdMobAndroidManager.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
		}
	}

	private void OnDestroy()
	{
		AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
		AdMobAndroidManager.interstitialDismissingScreenEvent -= interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
	}
#endregion

#region Updaters
	public void Update()
	{
	}
#endregion

#region Commands
	/// <summary>
	/// For mobile demo versions only: it starts requesting ad.
	/// If it's a full game, it does nothing.
	/// </summary>
	public void StartRequestingAd()
	{
		if (gameWorldManager.isDemo)
		{
			interstitialAdReady = false;
			interstitialAdFailed = false;
			interstitialAdDismissed = false;
			institialRequested = true;

			// Request an interstital ad with the supplied ad unit id
			// https://developers.google.com/admob/android/play-services#parameters_optional
			AdMobAndroid.requestInterstital( "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID" );
		}
	}

	public bool CheckForAdsReady()
	{
		if (!gameWorldManager.isDemo || !institialRequested)
		{
			// Full game, no more checks are needed.
			return true;
		}
		if (interstitialAdReady)
		{
			interstitialAdReady = false;
			institialRequested = false;
			// Displays the current interstital ad as a full screen activity until the user exits it
			AdMobAndroid.displayInterstital();
			return true;
		}
		if (interstitialAdDismissed || interstitialAdFailed)
		{
			// Error or finished, let's continue.
			interstitialAdDismissed = false;
			interstitialAdFailed = false;
			institialRequested = false;
			return true;
		}
		return false;
	}

	private void interstitialReceivedAdEvent()
	{
		interstitialAdReady = true;
	}
	private void interstitialFailedToReceiveAdEvent(string error)
	{
		interstitialAdFailed = true;
		StartCoroutine(CoAskForReview());
	}
	private void interstitialDismissingScreenEvent()
	{
		interstitialAdDismissed = true;
		StartCoroutine(CoAskForReview());
	}
	private IEnumerator CoAskForReview()
	{
		yield return new WaitForSeconds(4);
		EtceteraAndroid.askForReviewSetButtonTitles("Maybe later, pal", "Never!", "Sure");
		EtceteraAndroid.askForReview(0, 1, 1, "Rate Nihilumbra, bro!", "If you like Nihilumbra, it would be nice if you rate it on Google Play, would you like to?", false);
	}

	public bool IsAddSkipped()
	{
		// Adds has been deprecated.
		return true;
	}
#endregion
}
