/*
 * On press-and-release, starts the in-app purchase flow unless the purchase manager reports the
 * full application as already bought. Unlike the sibling buttons, it initializes the base before
 * fetching the manager singletons.
 */
using UnityEngine;

public class VD_HudButtonPurchaseFull : VD_HudButtonWithText {
	bool canMakePayments;
	bool alreadyPurchased;
	VD_InAppPurchaseManager inAppPurchaseManager;
	VD_MenuManager menuManager;
	
	public override void Initialize() {
		base.Initialize();
		menuManager = VD_MenuManager.Instance;
		inAppPurchaseManager = VD_InAppPurchaseManager.Instance;
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) {
			if(!inAppPurchaseManager.HasPurchasedFullApplication()) {
				inAppPurchaseManager.StartPurchaseProcess();
			}
		}
	}
}
