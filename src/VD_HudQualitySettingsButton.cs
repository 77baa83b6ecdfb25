/*
 * A settings button that opens the quality options. It uses the main-menu or the pause version of
 * that screen, and of its back-button neighbour, depending on whether the current game state is a
 * menu mode.
 */
using UnityEngine;

public class VD_HudQualitySettingsButton : VD_HudMenuButtonWithText
{
    public VD_HudQualitySettingsButton():base(){}
    
    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();
        // Down and right both lead to the back button that matches the current mode.
        if (menuManager.IsMenuMode(menuManager.GetGameState()))
        {
            mDownHudElement = hudManager.GetHudElement("SettingsBackToMainMenu");
            mRightHudElement = hudManager.GetHudElement("SettingsBackToMainMenu");
        }
        else
        {
            mDownHudElement = hudManager.GetHudElement("PauseSettingsBackToPauseMainMenu");
            mRightHudElement = hudManager.GetHudElement("PauseSettingsBackToPauseMainMenu");
        }
    }

	/// <summary>
	/// This replaces the base update entirely, so gameStateWhenPressed is not used here. Sound
	/// plays on press down and the screen changes on release.
	/// </summary>
	public override void ApplyHudElementEffects()
	{
		this.SetTouched( isElementActivated() );
		
		if( isElementPressDown() )
        {
			this.PlaySound();
		}

		if( isElementPressUpAndFingerReleased() )
		{
            if (menuManager.IsMenuMode(menuManager.GetGameState()))
            {
                menuManager.SetGameState(GameState.QualityOptions);
            }
            else
            {
                menuManager.SetGameState(GameState.PauseQualityOptions);
            }
		}
	}
}
