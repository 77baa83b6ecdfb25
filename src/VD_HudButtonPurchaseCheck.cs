/*
 * Adds no behaviour of its own: each frame it only runs the base button's effects.
 */
using UnityEngine;

public class VD_HudButtonPurchaseCheck : VD_HudButton {
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
	}
}
