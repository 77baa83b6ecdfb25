/*
 * The same checkpoint restart as the level reset button, built on the plain VD_HudButton base. A
 * press sets the black overlay and cancels any pending level change. Once the overlay is opaque,
 * Update restores the pre-pause state, unpauses and resets to the last checkpoint.
 */
using UnityEngine;

public class VD_HudButtonResetLevelMinigame : VD_HudButton {
	protected VD_GameWorldManager gameWorldManager;
	protected VD_MenuManager menuManager;    
	protected VD_HudLoading hudLoading;
	bool hasBeenActivated = false;
	
	public override void Initialize() {
		menuManager = VD_MenuManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		hudLoading = VD_HudLoading.Instance;
		base.Initialize();
	}
	
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		
		if(isElementPressUpAndFingerReleased()) {
            Time.timeScale = 1;
			audioManager.StopAllVoiceAndFx();
			hudLoading.SetColor(LoadingColor.Black);
			// The song keeps playing and the second Show argument is false, unlike the level-exit
			// buttons.
			hudLoading.Show(true, false);
			hasBeenActivated = true;

			VD_LogicChangeLevel logicChangeLevel = VD_LogicChangeLevel.Instance;
			if(logicChangeLevel)
				logicChangeLevel.CancelChangeLevel();
		}
	}
	
	public override void Reset() {
		base.Reset();
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
	}
	
	public override void Update() {
		if(!IsInitialized())
			return;
		
		base.Update();
		if(hasBeenActivated && hudLoading.IsOpaque()) {
			hasBeenActivated = false;
			// The order matches the level reset button: restore the state, unpause, then reset.
			menuManager.SetGameStateBeforePause();
			gameWorldManager.Unpause();
			gameWorldManager.ResetAndReturnToLastCheckPoint(true);
		}
	}
}
