using UnityEngine;


///---------------------------------------------------------------------------------------
/// <summary>
/// Profile deletion confirmation button.
/// When pressed it deletes the selected profile.
/// </summary>
//---------------------------------------------------------------------------------------- 
public class VD_HudButtonDeleteProfileConfirmation : VD_HudText
{
	//---------------------- Private Atributes --------------------//
	private VD_MenuManager menuManager;//menu manager instance
	private VD_ProfileManager profileManager;//profile manager instance
	//---------------------- Public Methods --------------------//
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Initialize needed instances
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void Initialize()
	{
		menuManager = VD_MenuManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		base.Initialize();
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Performs the actions associated to toggle the button properties in response to user events.
	/// Deletes the selected profile.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())//if the button was pressed
		{
			profileManager.DeleteProfile(menuManager.GetProfileSlotToDelete());//deletes the profile
			menuManager.SetGameState(GameState.SelectProfileMenu);//goes back to the select profile menu state to start playing
		}
	}
}
