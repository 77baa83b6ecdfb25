/*
 * A button without text that switches the menu to gameStateWhenPressed on release. On its first
 * update it also points its up and left navigation at the ApplyResolution element, if that element
 * is present in the HUD.
 */
using UnityEngine;

public class VD_HudMenuMinigameButton : VD_HudButton 
{   
    protected VD_MenuManager menuManager;
    
	public GameState gameStateWhenPressed;
	
    public VD_HudMenuMinigameButton():base(){}
    
    public override void Initialize()
	{
		menuManager = VD_MenuManager.Instance;
		mInit = false;
		base.Initialize();
	}
	
	private bool mInit;
	
	public override void ApplyHudElementEffects()
    {
		// The lookup waits for the first update after Initialize, which clears mInit. It therefore
		// runs once per Initialize, against whatever elements the HUD manager holds at that
		// moment.
		if (!mInit)
		{
			if (hudManager.GetHudElement("ApplyResolution"))
			{
				mUpHudElement = hudManager.GetHudElement("ApplyResolution");
				mLeftHudElement = hudManager.GetHudElement("ApplyResolution");
			}
			
			mInit = true;
		}
		
        base.ApplyHudElementEffects();
        if (isElementPressUpAndFingerReleased()) 
        {
			menuManager.SetGameState(gameStateWhenPressed);
        }
    }


}
