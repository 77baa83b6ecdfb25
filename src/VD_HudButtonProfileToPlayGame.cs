/*
 * Leaves keyboard input mode and then routes on from the profile screen. If every profile is empty
 * or corrupted, it sends the player to first-time name entry.
 */
using UnityEngine;

public class VD_HudButtonProfileToPlayGame : VD_HudButton {
	VD_ProfileManager profileManager;
	protected VD_MenuManager menuManager;
	
	public override void Initialize() {
		menuManager = VD_MenuManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		base.Initialize();
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) {
			inputManager.SetInputKeyboardModeActive(false);
			if(profileManager.AllProfilesAreEmptyOrCorrupted()) {
				menuManager.SetGameState(GameState.KeyboardInputProfileNameFirstTime);
			}
			else {
				int selectLevel = profileManager.GetSelectedProfileLevel();

				// A selected profile at level 0 starts the first level through the menu manager's
				// fade. Any other level loads SelectLevel without a song change.
				if(selectLevel == 0) {
					menuManager.DoFadeOutAndLoadFirstLevel();
				}
				else gwm.LoadLevel("SelectLevel", false, menuManager.GetDefaultSelectLevelState());
			}
		}
	}
}
