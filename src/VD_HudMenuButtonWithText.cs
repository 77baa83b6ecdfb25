/*
 * A menu button with text that, after the base update, hands gameStateWhenPressed to the menu
 * manager whenever a press ends with the finger released.
 */
using UnityEngine;

public class VD_HudMenuButtonWithText : VD_HudButtonWithText 
{   
    protected VD_MenuManager menuManager;
    
	public GameState gameStateWhenPressed;
	
    public VD_HudMenuButtonWithText():base(){}
    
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
