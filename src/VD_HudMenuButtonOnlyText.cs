using UnityEngine;

//Esta clase controla las transiciones de menú

public class VD_HudMenuButtonOnlyText : VD_HudText 
{
	protected VD_MenuManager menuManager;
	public GameState gameStateWhenPressed;
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	//  This method has to be called at the begining of the game.
	public override void Initialize ()
	{
		menuManager = VD_MenuManager.Instance;
		base.Initialize ();
	}
	
	/// <summary>
	/// Applies the hud element effects.
	/// </summary>
	//  This method is called in DoSpecialEffects and implements concrete effects on the element.
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased() == true)
		{
			//change the game state path
			menuManager.SetGameState(gameStateWhenPressed);
		}
	}
}
