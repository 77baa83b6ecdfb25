/*
 * A play button that sends a missing or corrupted profile to first-time name entry, and a new
 * profile to first-time control selection. Any other profile makes it fade the loading overlay to
 * black, and once the overlay is opaque Update loads SelectLevel without changing the song.
 */
using UnityEngine;

public class VD_HudButtonPlayGame : VD_HudText {
	VD_ProfileManager profileManager;
	VD_GameWorldManager gameWorldManager;
	bool hasBeenActivated = false;
	VD_HudLoading hudLoading;
	protected VD_MenuManager menuManager;
	
	public override void Reset() {
		base.Reset();
		hasBeenActivated = false;
	}

	public override void Initialize() {
		menuManager = VD_MenuManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		hudLoading = VD_HudLoading.Instance;
		base.Initialize();
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		// The flag also blocks repeat presses while the fade is running.
		if(isElementPressUpAndFingerReleased() && !hasBeenActivated) {
			if(profileManager.SelectedProfileIsEmptyOrCorrupted()) {
				menuManager.SetGameState(GameState.KeyboardInputProfileNameFirstTime);
			}
			else if(profileManager.GetSelectedProfileLevel() == 0 || 
				menuManager.GetDefaultSelectLevelState() == GameState.MainMenu) {
				menuManager.SetGameState(GameState.SelectControlsFirstTime);
			}
			else {
				hudLoading.SetColor(LoadingColor.Black);
				hudLoading.Show(true, true);
				hasBeenActivated = true;
			}
		}
	}
	
	public override void Update() {
		base.Update();
		// This Update has no IsInitialized guard, unlike its sibling buttons.
		if(hasBeenActivated && hudLoading.IsOpaque()) {
			hasBeenActivated = false;
			gameWorldManager.LoadLevel("SelectLevel", false, menuManager.GetDefaultSelectLevelState());
		}
	}
}
