/*
 * Works as a pause-menu exit: press-and-release resumes normal time, silences voice and effects,
 * fades the loading overlay to black and fades the song out. Update then waits for full opacity
 * before hiding the focus overlays and saving the profile. It then picks a destination state and
 * scene and loads it with a song change.
 */
using UnityEngine;
using System;

public class VD_HudButtonPauseBackToMainMenu : VD_HudText {
	/// <summary>
	/// Set on press and cleared on the first opaque frame; it is public, but Unity does not save it
	/// with the scene.
	/// </summary>
	[NonSerialized]
	public bool hasBeenActivated = false;
	/// <summary>
	/// Overwritten in Update just before loading, so any value set in the Inspector is replaced.
	/// </summary>
	public String levelName;
	public LevelFlags nextLevelFlags;

	VD_HudLoading hudLoading;
	VD_MenuManager menuManager;
	VD_ProfileManager profileManager;
	VD_GameWorldManager gameWorldManager;
	VD_HudFocusPointDarkness hudFocusDarkness;
	VD_HudFocusPointLightSpark hudFocusLightSpark;

	public override void Initialize() {
		hudFocusDarkness = VD_HudFocusPointDarkness.Instance;
		hudFocusLightSpark = VD_HudFocusPointLightSpark.Instance;
		
		hudLoading = VD_HudLoading.Instance;
		menuManager = VD_MenuManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		base.Initialize();
	}
	
	public override void Reset() {
		base.Reset();
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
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
		if(hasBeenActivated && hudLoading.IsOpaque()) {
			hasBeenActivated = false;

			hudFocusDarkness.ForceHide();
			hudFocusLightSpark.ForceHide();
			profileManager.CheckColorEventsClearedLevelsAndGetColors();
			profileManager.SaveGame();

			GameState backGameState;
			// Pausing from a minigame goes back to the extras menu; otherwise the menu manager
			// picks the state.
			if(menuManager.GetGameStateBeforePause() == GameState.Minigame)
				backGameState = GameState.ExtrasMenu;
			else
				backGameState = menuManager.GetDefaultSelectLevelState();

			
			// Only a MainMenu destination uses the Menu scene; ExtrasMenu and every other state
			// load SelectLevel.
			if(backGameState == GameState.MainMenu)
				levelName = "Menu";
			else levelName = "SelectLevel";

			gameWorldManager.LoadLevel(levelName, true, backGameState);
		}
	}
}
