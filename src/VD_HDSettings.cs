/*
 * On/off toggle published as a singleton through Instance, which is set in Awake so other settings
 * code can reach it. It always resets to off, and its SetOn and SetOff add nothing beyond the base
 * toggle.
 */
using UnityEngine;

public class VD_HDSettings : VD_HudOnOffToggle
{
	public static VD_HDSettings Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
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
		return false;
	}
	
	protected override void SetOn()
	{
		base.SetOn ();
	}
	
	protected override void SetOff()
	{
		base.SetOff ();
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
