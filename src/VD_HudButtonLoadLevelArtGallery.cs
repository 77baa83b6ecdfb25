/*
 * Returns from the art gallery to the main menu. A completed press resets the time scale, stops
 * voices and effects, fades in a black loading screen and fades out the song. Once the screen is
 * opaque, Update hides the focus darkness and spark overlays, updates colour events, saves and
 * loads Menu in the MainMenu state.
 */
using UnityEngine;

public class VD_HudButtonLoadLevelArtGallery : VD_HudButton {
	
	VD_HudLoading hudLoading;
	VD_ProfileManager profileManager;
	VD_GameWorldManager gameWorldManager;
	VD_HudFocusPointDarkness hudFocusDarkness;
	VD_HudFocusPointLightSpark hudFocusLightSpark;

	bool hasBeenActivated 				= 	false;
	public bool changeSong = true;
	
	public override void Initialize()
	{
		this.hudFocusDarkness = VD_HudFocusPointDarkness.Instance;
		this.hudFocusLightSpark = VD_HudFocusPointLightSpark.Instance;
        this.hudLoading = VD_HudLoading.Instance;
		this.profileManager = VD_ProfileManager.Instance;
		this.gameWorldManager = VD_GameWorldManager.Instance;
		
		base.Initialize();
	}
	
	public override void Reset() 
	{ 
		base.Reset();

		// Keeps the press sound playing if the game pauses, so the click is still heard.
		gameWorldManager.PreventFxFromPausing(soundOnPressed, this.gameObject);
		
		hasBeenActivated = false;
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		if(isElementPressUpAndFingerReleased())
		{
			// Restores normal time in case the gallery was left slowed or paused, so the fade and
			// load advance.
			Time.timeScale = 1.0f;
			audioManager.StopAllVoiceAndFx();
			
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);

			hasBeenActivated = true;
			
			gameWorldManager.FadeOutSong();
		}
	}
	
	public override	void Update()
	{
		if(!IsInitialized())
		{
			return;
		}
		
		base.Update();
		
		// Runs once per press, because the flag is cleared before the load is requested.
		if(hasBeenActivated && hudLoading.IsOpaque())
		{
			hasBeenActivated = false;
			
			hudFocusDarkness.ForceHide();
			hudFocusLightSpark.ForceHide();
			profileManager.CheckColorEventsClearedLevelsAndGetColors();

			profileManager.SaveGame();
			// changeSong is passed through, so clearing it in the inspector keeps the current song
			// across the load.
			gameWorldManager.LoadLevel("Menu", changeSong, GameState.MainMenu);
		}
		
		
	}
}
