/*
 * Creates its own RateApp helper at initialization, wired to the game world and profile managers,
 * and calls ForceRateApp on every press-and-release.
 */
using UnityEngine;

public class VD_HudButtonRateAplication : VD_HudMenuButton {
	RateApp rateApp;

	public override void Initialize() {
		base.Initialize();
		rateApp = new RateApp();
		rateApp.Initialize(VD_GameWorldManager.Instance, VD_ProfileManager.Instance);
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) {
			rateApp.ForceRateApp();
		}
	}
}
