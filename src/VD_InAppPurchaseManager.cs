/*
 * Unlocks the full game on Android through Google Play in-app billing and remembers the unlock in
 * PlayerPrefs. Initialize compares the saved value with an encryption of a fixed word keyed by the
 * device identifier, and a match clears the demo flag at once. Otherwise StartPurchaseProcess
 * disables input and runs a callback chain: billing init, an inventory query, a second query with
 * purchasePending set, then the purchase itself. Every failure path stops the activity indicator
 * and re-enables input, and all but a user cancel show an alert. Success goes through
 * EnableFullVersionActions, which may hand a scene change to Update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// VD_InAppPurchaseManager.
/// Handler for In App Purchase.
/// </summary>
public class VD_InAppPurchaseManager : VD_Manager
{
#region Properties
	//------------------------------------------------------------------
	// Main fields.
	//------------------------------------------------------------------
	public static VD_InAppPurchaseManager Instance;

	// SKU for the full game purchase.
	private const string fullVersionSKU = "fullversion";

	//------------------------------------------------------------------
	// Internal fields.
	//------------------------------------------------------------------
	// Billing support status.
	private bool billingOK;
	/// <summary>
	/// Set when the next inventory query should lead straight to purchaseProduct; cleared on every
	/// purchase outcome and on a pending query failure.
	/// </summary>
	private bool purchasePending;
	/// <summary>
	/// True once the unlock is found in PlayerPrefs or granted by a purchase; it keeps a later
	/// inventory query from unlocking again.
	/// </summary>
	private bool purchasedFullVersion;

	//------------------------------------------------------------------
	// External managers.
	//------------------------------------------------------------------
	private VD_GameWorldManager gameWorldManager;
	private VD_InputManager inputManager;
	private VD_HudLoading hudLoading;
	private VD_ProfileManager profileManager;

	/// <summary>
	/// Set by EnableFullVersionActions in the end-of-demo scene; Update waits on it and then
	/// returns to the menu.
	/// </summary>
	private bool hasBeenActivated;
	/// <summary>
	/// Device identifier cut or padded to 32 characters; empty until Initialize or
	/// EnableFullVersionActions fills it.
	/// </summary>
	private string encryptionKey = string.Empty;
#endregion

#region Unity functions
	// --------------------------------------------------------
	// UNITY : Awake
	// --------------------------------------------------------
	private void Awake()
	{
		Instance = this;
	}
#endregion

#region Initializers
	// --------------------------------------------------------
	// INITIALIZATION
	// --------------------------------------------------------
	public override void Initialize()
	{
		base.Initialize();

		gameWorldManager = VD_GameWorldManager.Instance;
		profileManager = VD_ProfileManager.Instance;

		// The saved marker is compared with a fresh encryption of the same word, so the key must
		// be built the same way here and in EnableFullVersionActions.
		encryptionKey = GetExactCharacterLengthString(SystemInfo.deviceUniqueIdentifier, 32);
		string desiredString = PlayerPrefs.GetString("nihifull", string.Empty);
		if (desiredString != string.Empty &&
			profileManager.Encrypt("full", encryptionKey) == desiredString)
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("Full game detected");
			}
			gameWorldManager.isDemo = false;
			purchasedFullVersion = true;
		}

		// Not purchased yet: get the managers needed for the purchase.
		else
		{
			// Get all managers.
			inputManager = VD_InputManager.Instance;
			// The purchase callbacks and Update dereference inputManager and this field, which are
			// assigned only when no saved unlock matched.
			hudLoading = VD_HudLoading.Instance;
		}
	}

	/// <summary>
	/// Forces a string to exactly desiredLength characters: null or empty becomes a random digit
	/// from 1 to 9, shorter input is padded with '0', longer input is truncated. A 16-character
	/// identifier gets 16 zeros appended.
	/// </summary>
	private string GetExactCharacterLengthString(string baseString, int desiredLength)
	{
		if (baseString == null ||
			baseString.Length == 0)
		{
			baseString = Random.Range(1, 10).ToString();
		}
		if (baseString.Length < desiredLength)
		{
			// Make it longer with zeros.
			int lengthBak = baseString.Length;
			// lengthBak fixes the loop bound, since baseString grows on each pass.
			for (int i = 0; i < desiredLength - lengthBak; i++)
			{
				baseString = baseString + "0";
			}
		}
		else if (baseString.Length > desiredLength)
		{
			// Cut it.
			baseString = baseString.Substring(0, desiredLength);
		}
		return baseString;
	}
#endregion

#region Commands
	/// <summary>
	/// Starts the purchase process.
	/// </summary>
	public void StartPurchaseProcess()
	{
		// Input stays disabled and the indicator spinning until some callback in the chain
		// re-enables or stops them.
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();
		inputManager.SetInputEnabled(false);
		// The first call initializes billing and lets AndroidBillingLive start the first query;
		// later calls query directly.
		if (!billingOK)
		{
			InitializeBilling();
		}
		else
		{
			QueryInventory();
		}
	}

	/// <summary>
	/// Runs whenever billingOK is false, so it runs again after a billing failure.
	/// </summary>
	private void InitializeBilling()
	{
		// Listens to all the events. All event listeners MUST be removed or else you will get duplicate events!
		GoogleIABManager.billingSupportedEvent -= AndroidBillingLive;
		GoogleIABManager.billingNotSupportedEvent -= AndroidBillingUnsupported;
		GoogleIABManager.queryInventorySucceededEvent -= AndroidQueryInventorySucceded;
		GoogleIABManager.queryInventoryFailedEvent -= AndroidQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent -= AndroidPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= AndroidPurchaseFailed;

		GoogleIABManager.billingSupportedEvent += AndroidBillingLive;
		GoogleIABManager.billingNotSupportedEvent += AndroidBillingUnsupported;
		GoogleIABManager.queryInventorySucceededEvent += AndroidQueryInventorySucceded;
		GoogleIABManager.queryInventoryFailedEvent += AndroidQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += AndroidPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += AndroidPurchaseFailed;

		// Just do the full init now to avoid having to call 2 methods everywhere we use billing.
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
	}
	/// <summary>
	/// Leaves billingOK false so the next StartPurchaseProcess retries initialization.
	/// </summary>
	private void AndroidBillingUnsupported(string err)
	{
		billingOK = false;
		if (gameWorldManager.debugging)
		{
			Debug.Log("Error initializing billing: " + err);
		}
		Handheld.StopActivityIndicator();

		// Set the style for the dialogs.
		EtceteraAndroid.setAlertDialogTheme(4);
		// Show the alert dialog.
		EtceteraAndroid.showAlert("Error", "Billing not supported. Do you have internet connection? (err01)", "Close");

		inputManager.SetInputEnabled(true);
	}
	private void AndroidBillingLive()
	{
		if (gameWorldManager.debugging)
		{
			Debug.Log("Billing initialized");
		}
		// Queries only on the change into the supported state, so a repeated supported event
		// starts no extra query.
		if (!billingOK)
		{
			// Query inventory 1st time.
			QueryInventory();
		}
		billingOK = true;
	}

	// Launch the activity.
	private void QueryInventory()
	{
		// Only the full-version SKU is queried; the result arrives in
		// AndroidQueryInventorySucceded or AndroidQueryInventoryFailed.
		string[] allSkus = new string[] { fullVersionSKU };
		GoogleIAB.queryInventory(allSkus);
	}
	private void AndroidQueryInventoryFailed(string err)
	{
		if (gameWorldManager.debugging)
		{
			Debug.Log("Error retrieving inventory: " + err);
		}
		Handheld.StopActivityIndicator();

		// Set the style for the dialogs.
		EtceteraAndroid.setAlertDialogTheme(4);

		// Clearing purchasePending makes the next attempt start again from the first query.
		if (purchasePending)
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("There has been an error with your active purchase");
			}
			purchasePending = false;
			// Show the alert dialog.
			EtceteraAndroid.showAlert("Error", "Oops! There has been an error with your active purchase (err02)", "Close");
		}
		else
		{
			// Show the alert dialog.
			EtceteraAndroid.showAlert("Error", "Error connecting with Google (err03)", "Close");
		}

		inputManager.SetInputEnabled(true);
	}
	private void AndroidQueryInventorySucceded(List<GooglePurchase> gPurchases, List<GoogleSkuInfo> gSkus)
	{
		// An owned full-version purchase in the inventory unlocks the game without buying again.
		if (gPurchases.Count > 0)
		{
			for (int i = 0; i < gPurchases.Count; i++)
			{
				if (!purchasedFullVersion &&
					gPurchases[i].productId == fullVersionSKU &&
					gPurchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					EnableFullVersionActions();
				}
			}
		}
		// Two passes come through here: the first, with purchasePending false, calls
		// PurchaseFullApplication, which sets the flag and queries again; the second clears the
		// flag and opens the purchase.
		if (purchasePending)
		{
			Handheld.StopActivityIndicator();
			purchasePending = false;
			GoogleIAB.purchaseProduct(fullVersionSKU);
		}
		else
		{
			PurchaseFullApplication();
		}
	}

	/// <summary>
	/// Needs billingOK; without it the attempt ends with an alert and input restored.
	/// </summary>
	private void PurchaseFullApplication()
	{
		if (billingOK)
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("Billing ok, starting purchase.");
			}
			purchasePending = true;
			// Query inventory before purchasing.
			QueryInventory();
		}
		else
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("Billing unsupported, cannot complete purchase.");
			}
			Handheld.StopActivityIndicator();

			// Set the style for the dialogs.
			EtceteraAndroid.setAlertDialogTheme(4);
			// Show the alert dialog.
			purchasePending = false;
			EtceteraAndroid.showAlert("Error", "Error connecting, cannot complete purchase (err04)", "Close");

			inputManager.SetInputEnabled(true);
		}
	}

	private void AndroidPurchaseFailed(string err, int response)
	{
		if (gameWorldManager.debugging)
		{
			Debug.Log("Error purchasing. Error code: " + err + ", response: " + response);
		}
		Handheld.StopActivityIndicator();
		// Whatever the error, the attempt is over and input is re-enabled at the end; an alert
		// appears only when the error text lacks "User canceled".
		purchasePending = false;

		// Set the style for the dialogs.
		if (!err.Contains("User canceled"))
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("There has been an error with your purchase");
			}
			EtceteraAndroid.setAlertDialogTheme(4);
			// Show the alert dialog.
			EtceteraAndroid.showAlert("Error", "Oops! There has been an error with your purchase. Try again! (err05)", "Close");
		}
		else
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("User canceled purchase");
			}
		}

		inputManager.SetInputEnabled(true);
	}
	private void AndroidPurchaseSucceeded(GooglePurchase purchasedItem)
	{
		if (gameWorldManager.debugging)
		{
			Debug.Log("You just bought: " + purchasedItem.productId + " (" + purchasedItem.purchaseState + ")");
		}

		// Only the full-version SKU unlocks; any other product id is shown in an alert and ends
		// the attempt.
		if (purchasedItem.productId == fullVersionSKU)
		{
			EnableFullVersionActions();
		}
		else
		{
			if (gameWorldManager.debugging)
			{
				Debug.Log("Error! Item ID unknown.");
			}
			Handheld.StopActivityIndicator();

			// Set the style for the dialogs.
			EtceteraAndroid.setAlertDialogTheme(4);
			// Show the alert dialog.
			EtceteraAndroid.showAlert("Fatal error!", "Product fatal error! Please contact us on support@studio.example telling us the product error code: '" + purchasedItem.productId + "' (err06)", "Close");
			purchasePending = false;
			inputManager.SetInputEnabled(true);
		}
	}

	private void EnableFullVersionActions()
	{
		// The key is still empty if Initialize has not run, so it is built here the same way
		// before the marker is stored.
		if (encryptionKey.Length < 32)
		{
			encryptionKey = GetExactCharacterLengthString(SystemInfo.deviceUniqueIdentifier, 32);
		}
		PlayerPrefs.SetString("nihifull", profileManager.Encrypt("full", encryptionKey));
		// Saving at once writes the unlock to disk instead of waiting for PlayerPrefs to be
		// written later.
		PlayerPrefs.Save();
		purchasedFullVersion = true;
		gameWorldManager.isDemo = false;

		inputManager.SetInputEnabled(true);
		Handheld.StopActivityIndicator();

		purchasePending = false;

		// Remove button if this is the menu.
		if (Application.loadedLevelName == "Menu")
		{
			// In the menu scene only the purchase button is removed.
			VD_HudManager tHudManager = VD_HudManager.Instance;
			tHudManager.RemoveHudElement("FullVersionButton");
		}
		else if (Application.loadedLevelName == "EndDemoCutScene")
		{
			// Continue with the game.
			Time.timeScale = 1;

			// With time running again, sound stops and a black loading screen is shown;
			// hasBeenActivated hands the move to the menu over to Update.
			VD_AudioManager.Instance.StopAllVoiceAndFx();
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			hasBeenActivated = true;
			
			gameWorldManager.FadeOutSong();
		}

		// Show thanks dialog.
		EtceteraAndroid.setAlertDialogTheme(4);
		EtceteraAndroid.showAlert("Purchased!", "You have purchased the full app! Thanks!", "Close");
	}

	public bool HasPurchasedFullApplication()
	{
		return purchasedFullVersion;
	}
#endregion

#region Updaters
	void Update()
	{
		// hasBeenActivated is tested first, so hudLoading is read only after the end-of-demo path
		// ran. The focus-point HUD objects are then found by name, so each must exist in the scene
		// under that exact name.
		if (hasBeenActivated &&
			hudLoading.IsOpaque())
		{
			// Force hide hud things because they don't have hiding effect.
			hasBeenActivated = false;
			((VD_HudFocusPointDarkness)GameObject.Find("HudFocusPointDarkness").GetComponent(typeof(VD_HudFocusPointDarkness))).ForceHide();
			((VD_HudFocusPointLightSpark)GameObject.Find("HudFocusPointLightSpark").GetComponent(typeof(VD_HudFocusPointLightSpark))).ForceHide();

			// End Demo version in profile: set what color should nihilumbra have (it will
			// be black).
			profileManager.CheckColorEventsClearedLevelsAndGetColors();

			// Save game.
			profileManager.SaveGame();

			// Return to the Menu.
			gameWorldManager.LoadLevel("Menu", true, GameState.MainMenu);
		}
	}
#endregion
}
