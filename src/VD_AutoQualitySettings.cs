/*
 * Treats the vsync, HD and render-to-texture toggles as one group behind a single on/off toggle.
 * Initialize caches their singleton instances, so those objects must have assigned Instance first.
 * Once added to the HUD, the toggle finds the back button for the current mode and links right
 * navigation to it. EnableElements and DisableElements switch the three toggles together and
 * rewire the down, up and left links around them.
 */
using UnityEngine;

public class VD_AutoQualitySettings : VD_HudOnOffToggle
{
	// Private
	private VD_VSyncSettings vsyncSettings;
	private VD_HDSettings hdSettings;
	private VD_HudRenderToTexturePaintings rttSettings;
	private VD_HudElement backToSettingsMainMenu;
	
	public override void Initialize()
	{
		base.Initialize ();
		vsyncSettings = VD_VSyncSettings.Instance;
		hdSettings = VD_HDSettings.Instance;
		rttSettings = VD_HudRenderToTexturePaintings.Instance;
	}
	
	/// <summary>
	/// Menu mode picks the settings-screen back button and every other state picks the pause-menu
	/// one, so the same toggle works in both screens.
	/// </summary>
	private string GetBackToSettingsName()
	{
		if(mMenuManager.IsMenuMode(mMenuManager.GetGameState()))
		{
			return "QualitySettingsBackToSettings";
		}
		else
		{
			return "PauseQualityOptionsBackToPauseSettings";
		}
	}
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager ();
		backToSettingsMainMenu = GameObject.Find (GetBackToSettingsName()).GetComponent<VD_HudElement>();
		mRightHudElement = hudManager.GetHudElement (GetBackToSettingsName());
		
		UpdateEnabledElements();
	}
	
	private void UpdateEnabledElements()
	{
	}
	
	private void EnableElements()
 	{
		vsyncSettings.EnableToggle ();
		hdSettings.EnableToggle ();
		rttSettings.EnableToggle ();
		mDownHudElement =  hudManager.GetHudElement (rttSettings.name);
 		backToSettingsMainMenu.mUpHudElement = hudManager.GetHudElement (vsyncSettings.name);
		backToSettingsMainMenu.mLeftHudElement = hudManager.GetHudElement (vsyncSettings.name);
 	}
	
	private void DisableElements()
 	{
		vsyncSettings.DisableToggle ();
		hdSettings.DisableToggle ();
		rttSettings.DisableToggle ();
 		mDownHudElement =  hudManager.GetHudElement (GetBackToSettingsName());
 		// With the child toggles off, the back button's up and left links return to this toggle
 		// instead of the vsync entry.
 		backToSettingsMainMenu.mUpHudElement = this;
		backToSettingsMainMenu.mLeftHudElement = this;
 	}
	
	protected override bool ResetIsDisabled ()
	{
		return false;
	}  
}
