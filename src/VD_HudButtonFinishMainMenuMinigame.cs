/*
 * Ends a minigame. On release it covers the screen with the black loading overlay and fades the
 * audio. Once the overlay is opaque, Update saves progress and loads levelName, returning to the
 * extras menu or to the default level-select state. hasBeenActivated links the two steps.
 */
using UnityEngine;


///---------------------------------------------------------------------------------------
/// <summary>
/// Finish minigame button.
/// </summary>
//---------------------------------------------------------------------------------------- 
public class VD_HudButtonFinishMainMenuMinigame : VD_HudButton
{
	//---------------------- Public Atributes --------------------//
	public string levelName;
	/// <summary>
	/// Not serialized, so it is never stored with the scene and starts false at runtime.
	/// </summary>
	[System.NonSerialized]
	public bool hasBeenActivated = false;
	
	public LevelFlags nextLevelFlags;
	//---------------------- Atributes --------------------//
	VD_HudLoading hudLoading;//loading instance
	private VD_MenuManager menuManager;//menu manager instance
	private VD_ProfileManager profileManager;//profile manager instance
	private VD_GameWorldManager gameWorldManager;
	VD_HudFocusPointDarkness hudFocusDarkness;
	VD_HudFocusPointLightSpark hudFocusLightSpark;


	//---------------------- Public Methods --------------------//

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void Initialize()
	{
		hudFocusDarkness = VD_HudFocusPointDarkness.Instance;
		hudFocusLightSpark = VD_HudFocusPointLightSpark.Instance;
		hudLoading = VD_HudLoading.Instance;
		menuManager = VD_MenuManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		base.Initialize();
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Resets this instance.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void Reset()
	{
		base.Reset();		
		// Each reset passes the press sound and this object to PreventFxFromPausing on the game
		// world manager.
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
		
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Applies the element effects.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())//if pressed
		{
			// Time scale is set back to 1 before the overlay is shown, so a scaled or stopped time
			// scale does not carry into the loaded level.
			Time.timeScale = 1;
			audioManager.StopAllVoiceAndFx();
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			hasBeenActivated = true;
			gameWorldManager.FadeOutSong();
		}
	}
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Updates this instance.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void Update()
	{
		if(!IsInitialized())
		{
			return;
		}
		base.Update();
		// Waits until the black overlay reports opaque; the flag is cleared first so later frames
		// do not start a second load.
		if(hasBeenActivated && hudLoading.IsOpaque())
		{
			hasBeenActivated = false;
			hudFocusDarkness.ForceHide();
			hudFocusLightSpark.ForceHide();
			// Colour events and cleared levels are processed and the game is saved before
			// LoadLevel, so progress is written before the scene changes.
			profileManager.CheckColorEventsClearedLevelsAndGetColors();
			profileManager.SaveGame();
			
			GameState tGameStateSelectLevel;
			
			// When the state recorded before the pause is Minigame, the game returns to the extras
			// menu; every other case uses the menu manager's default level-select state.
			if(menuManager.GetGameStateBeforePause() == GameState.Minigame)
			{
				tGameStateSelectLevel = GameState.ExtrasMenu;
			}
			else
			{
				tGameStateSelectLevel = menuManager.GetDefaultSelectLevelState();
			}
			
			gameWorldManager.LoadLevel(levelName, true, tGameStateSelectLevel);
		}
	}
}
