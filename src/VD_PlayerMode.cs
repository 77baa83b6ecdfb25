using UnityEngine;

public class VD_PlayerMode : VD_HudButton {

    protected VD_GameWorldManager mGameWorldManager;
    protected VD_MenuManager mMenuManager;
    protected VD_ProfileManager mProfileManager;

	public Mesh SelectedTouchedMesh;
	public bool doFadeOutAndLoadFirstLevelAfterSelection;

	public override void Initialize() {
        mMenuManager = VD_MenuManager.Instance;
        mProfileManager = VD_ProfileManager.Instance;

		// Call VD_HudButton.Initialize()
		base.Initialize();
	}
	
	public void ForceNormalMesh() {
		if (!doFadeOutAndLoadFirstLevelAfterSelection) {
			meshFilter.sharedMesh = normalMesh;
			if (meshFilter.sharedMesh != null) {
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
	}
	
	// ApplyHudElementEffects method has to be overriden in derived classes because is
	// where all modifications to the look of the button are handled.
	public override void ApplyHudElementEffects() {

		// We call base.ApplyFadeIn/ApplyFadeOut to handle fade events. Done in this way just in case one  
		// different style of fade is implemented for a given HudElement.
		// If our new class uses same fade effect as base class, this call is not needed.
		
		base.ApplyHudElementEffects();
		
		if (doFadeOutAndLoadFirstLevelAfterSelection && isElementPressUpAndFingerReleased()) {
            mMenuManager.DoFadeOutAndLoadFirstLevel();
			isTouchable = false;
		}
	}
}
