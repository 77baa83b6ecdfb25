/*
 * Pressing and releasing this button turns off the input manager's keyboard mode; everything else
 * is left to the base button.
 */
using UnityEngine;

public class VD_HudButtonProfileBackMainMenu : VD_HudButton {
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) {
			inputManager.SetInputKeyboardModeActive(false);
		}
	}
}
