/*
 * Language-screen button that moves the game to the configured gameStateWhenPressed on release.
 */
using UnityEngine;

public class VD_HudButtonLanguageFirstTime : VD_HudButton 
{
	protected VD_MenuManager menuManager;
	public GameState gameStateWhenPressed;
	private bool mInit;

	public override void Initialize()
	{
		menuManager = VD_MenuManager.Instance;
		base.Initialize();
	}

	public override void Reset()
	{
		base.Reset();
		mInit = false;
	}

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Applies the element effects.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void ApplyHudElementEffects()
	{
		// The up link to LanguageButtonEnglish is looked up on the first effects call after each
		// Reset, because Reset clears mInit.
		if(!mInit)
		{
			mUpHudElement = hudManager.GetHudElement("LanguageButtonEnglish");
			mInit = true;
		}
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())
		{
			menuManager.SetGameState(gameStateWhenPressed);
		}
	}
}
