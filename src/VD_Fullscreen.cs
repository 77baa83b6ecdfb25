/*
 * On/off toggle that mirrors and drives the game world manager's fullscreen state, linking right
 * navigation to the back button for menu or pause mode.
 */
using UnityEngine;

public class VD_Fullscreen : VD_HudOnOffToggle
{
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager ();
		mRightHudElement = hudManager.GetHudElement (GetBackToSettingsName());
	}

	protected override bool ResetIsDisabled ()
	{
		return false;
	}  
	
	protected override bool ResetIsOn()
	{
		// The on state is read back from the game world manager, so a reset shows the real
		// fullscreen setting.
		return mGameWorldManager.GetFullscreen ();
	}
	
	protected override void SetOn()
	{
		base.SetOn ();
		mGameWorldManager.ActivateFullscreen();
	}
	
	protected override void SetOff()
	{
		base.SetOff ();
		mGameWorldManager.DeactivateFullscreen();
	}
	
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
}
