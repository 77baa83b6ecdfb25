/*
 * One of three radio-style buttons that choose the HUD control mode. Each holds the mode it stands
 * for and links to all three buttons, itself included. A child sprite shows its state through the
 * Idle and Selected animations, while the button's own renderer stays hidden. Activating a button
 * whose mode is not current sets the HUD mode and refreshes all three, so exactly the one matching
 * the new mode shows Selected.
 */
using UnityEngine;

public class VD_HudButtonSelectControls : VD_HudButton {
	public HudMode hudMode;
	public VD_HudButtonSelectControls accelerometerToggle;
	public VD_HudButtonSelectControls accelerometerWithJumpToggle;
	public VD_HudButtonSelectControls twoFingersToggle;
	/// <summary>
	/// Multiplier for the unselected look; nothing in this class reads it.
	/// </summary>
	public Color colorMultiplierWhenNotSelected = new Color(0.5f, 0.5f, 0.5f, 1f);
	VD_GraphicsSprite spriteOverButton;
	
	public override void Initialize() {
		// Links left empty in the Inspector are found by object name, so those three objects must
		// exist in the scene.
		if(accelerometerWithJumpToggle == null) accelerometerWithJumpToggle = GameObject.Find("ControlsButtonAccelerometerWithJump").GetComponent<VD_HudButtonSelectControls>();
		if(accelerometerToggle == null) accelerometerToggle = GameObject.Find("ControlsButtonAccelerometer").GetComponent<VD_HudButtonSelectControls>();
		if(twoFingersToggle == null) twoFingersToggle = GameObject.Find("ControlsButtonTwoFingers").GetComponent<VD_HudButtonSelectControls>();
		spriteOverButton = GetComponentInChildren<VD_GraphicsSprite>();
		// The sprite is initialized and hidden before the base runs, and the button's own renderer
		// is turned off after it.
		spriteOverButton.Initialize();
		spriteOverButton.renderer.enabled = false;
		base.Initialize();
		renderer.enabled = false;
	}
	
	public override void Reset() {
		base.Reset();
		
		// Resyncs the highlight with the HUD mode on every Reset.
		SetTouched(hudManager.GetHudMode() == hudMode);
	}

	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();
		spriteOverButton.renderer.enabled = true;
		spriteOverButton.SetAnimation("Idle");
		// Keeps the sprite animating while the game is paused.
		spriteOverButton.pauseSpriteOnPause = false;

		SetTouched(hudManager.GetHudMode() == hudMode);
	}

	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		spriteOverButton.renderer.enabled = false;
	}

	/// <summary>
	/// The renderer is disabled in both branches; only the sprite animation shows the state.
	/// </summary>
	public override void SetTouched(bool touched) {
		base.SetTouched(touched);
		if(touched) {
			spriteOverButton.SetAnimation("Selected");
			renderer.enabled = false;
		}
		else {
			spriteOverButton.SetAnimation("Idle");
			renderer.enabled = false;
		}
	}
	
	public override void ApplyHudElementEffects() {
		// Pressing the button of the current mode does nothing, so the mode is never set twice.
		if(isElementActivated() && hudManager.GetHudMode() != hudMode) {
			hudManager.SetHudMode(hudMode);
			accelerometerToggle.SetTouched(hudManager.GetHudMode() == accelerometerToggle.hudMode);
			twoFingersToggle.SetTouched(hudManager.GetHudMode() == twoFingersToggle.hudMode);
			accelerometerWithJumpToggle.SetTouched(hudManager.GetHudMode() == accelerometerWithJumpToggle.hudMode);
		}
		
		// The sound plays on every press-down, even when the mode does not change.
		if(isElementPressDown())
			PlaySound();
	}
	
	public override void Hide() {
		spriteOverButton.renderer.enabled = false;
		base.Hide();
	}
	
	public override void ForceHide() {
		spriteOverButton.renderer.enabled = false;
		base.ForceHide();
	}
	
	public override void Show() {
		spriteOverButton.renderer.enabled = true;
		base.Show();
	}
}
