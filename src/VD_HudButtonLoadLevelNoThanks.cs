/*
 * A button that, once pressed and released, restores normal time, stops voice and effect sounds,
 * fades the loading overlay to black and fades the song out. Over the following Update calls it
 * waits for the overlay to become fully opaque, then hides the focus overlays, updates and saves
 * the profile, and loads the Menu level in the MainMenu state.
 */
using UnityEngine;

public class VD_HudButtonLoadLevelNoThanks : VD_HudButtonWithText {
	VD_HudLoading hudLoading;
	VD_ProfileManager profileManager;
	VD_GameWorldManager gameWorldManager;
	VD_HudFocusPointDarkness hudFocusDarkness;
	VD_HudFocusPointLightSpark hudFocusLightSpark;
	/// <summary>
	/// Carries a press from ApplyHudElementEffects over to Update, so the scene switch happens only
	/// behind a fully covered screen.
	/// </summary>
	bool hasBeenActivated = false;
	
	public bool changeSong = true;

	public override void Initialize() {
		hudFocusDarkness = VD_HudFocusPointDarkness.Instance;
		hudFocusLightSpark = VD_HudFocusPointLightSpark.Instance;
		
		hudLoading = VD_HudLoading.Instance;
		profileManager = VD_ProfileManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;

		base.Initialize();		
	}
	
	public override void Reset() {
		base.Reset();
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
		hasBeenActivated = false;
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) {
            Time.timeScale = 1;
            audioManager.StopAllVoiceAndFx();
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			hasBeenActivated = true;
			gameWorldManager.FadeOutSong();
		}
	}

	public override void Update() {
		if(!IsInitialized())
			return;

		base.Update();
		
		// Clearing the flag first makes LoadLevel run only once, even though the overlay stays
		// opaque for several frames.
		if(hasBeenActivated && hudLoading.IsOpaque()) {
			hasBeenActivated = false;
			hudFocusDarkness.ForceHide();
			hudFocusLightSpark.ForceHide();
			profileManager.CheckColorEventsClearedLevelsAndGetColors();
			profileManager.SaveGame();
			gameWorldManager.LoadLevel("Menu", changeSong, GameState.MainMenu);
		}
	}
}
