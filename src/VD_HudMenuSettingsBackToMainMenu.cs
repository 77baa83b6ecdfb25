/*
 * A back button without text that, after the base update, asks the menu manager for
 * gameStateWhenPressed once a press ends with the finger released.
 */
using UnityEngine;

public class VD_HudMenuSettingsBackToMainMenu : VD_HudButton 
{   
    protected VD_MenuManager menuManager;
    
	public GameState gameStateWhenPressed;
	
    public VD_HudMenuSettingsBackToMainMenu():base(){}
    
    public override void Initialize()
	{
		menuManager = VD_MenuManager.Instance;
		base.Initialize();
	}
	
	public override void ApplyHudElementEffects()
    {
        base.ApplyHudElementEffects();
        if (isElementPressUpAndFingerReleased()) 
        {
			menuManager.SetGameState(gameStateWhenPressed);
        }
    }
	

}
