/*
 * On press-and-release, resumes play by setting the game state back to the one the menu manager
 * recorded before the pause.
 */
using UnityEngine;

public class VD_HudButtonPauseResumeGame : VD_HudButtonWithText {
	protected VD_MenuManager menuManager;
	
	public override void Initialize() {
		menuManager = VD_MenuManager.Instance;
		base.Initialize();
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) {
			menuManager.SetGameState(menuManager.GetGameStateBeforePause());	
		}
	}
}
