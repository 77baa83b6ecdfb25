using UnityEngine;

/// <summary>
/// RateApp.
/// The rate-the-game prompt. RateAppPetition asks the player once, through the review dialog of the
/// alert plug-in, and remembers that it has asked in the meta profile (haspromptedrateapplication),
/// so the main menu never asks again. ForceRateApp opens the game's store page.
/// </summary>
public class RateApp
{
#region Properties
	private const string storeURL = "market://details?id=com.examplestudio.game";

	private VD_GameWorldManager gameWorldManager;
	private VD_ProfileManager profileManager;
#endregion

#region Initializers
	public void Initialize(VD_GameWorldManager gameWorldManager, VD_ProfileManager profileManager)
	{
		this.gameWorldManager = gameWorldManager;
		this.profileManager = profileManager;
	}
#endregion

#region Commands
	/// <summary>
	/// Asks for a review unless the player has already been asked; the flag is saved with the meta
	/// profile data.
	/// </summary>
	public void RateAppPetition()
	{
		if (!gameWorldManager.GetHasPromptedRateApplication())
		{
			gameWorldManager.SetHasPromptedRateApplication(true);
			profileManager.SaveMetaProfileData(0);
			profileManager.SaveMetaProfileData(1);

			EtceteraAndroid.askForReviewSetButtonTitles("Maybe later", "No, thanks", "Rate it");
			EtceteraAndroid.askForReview(0, 0, 0, "Rate the game", "If you enjoy the game, would you like to rate it on Google Play?", false);
		}
	}

	public void ForceRateApp()
	{
		Application.OpenURL(storeURL);
	}
#endregion
}
