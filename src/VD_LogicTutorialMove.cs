/*
 * Configures the movement tutorial for three control modes (two fingers, accelerometer, and
 * accelerometer with jump) across three phases: not initialized, active and disactivated. Each
 * Setup method overrides a hook of VD_LogicTutorialControls. It sets whether the player character
 * may move, shows or hides the accelerometer hint sprite, and adds or removes HUD elements. The
 * with-jump variants reuse the accelerometer ones. Awake publishes the object through the static
 * Instance field, so the last one to wake is the one exposed.
 */
using UnityEngine;

public class VD_LogicTutorialMove : VD_LogicTutorialControls {

	public static VD_LogicTutorialMove Instance;
	
	void Awake()
	{	
		Instance = this;
	}
	
	/// <summary>
	/// Before the tutorial starts, movement is blocked and the slider and pause HUD elements are
	/// removed.
	/// </summary>
	protected override void SetupNotInitializedTwoFingers()
	{
		gameWorldManager.GetBorn().SetAllowMove(false);
		accelerometerSprite.Disable();
		
		hudManager.RemoveHudElement("HudSlider");
		hudManager.RemoveHudElement("HudPause");
	}
	protected override void SetupNotInitializedAccelerometer()
	{
		gameWorldManager.GetBorn().SetAllowMove(false);
		accelerometerSprite.Disable();
		
		hudManager.RemoveHudElement("HudPause");
	}
	protected override void SetupNotInitializedAccelerometerWithJump()
	{
		SetupNotInitializedAccelerometer();
	}
	
	protected override void SetupActiveTwoFingers()
	{
		gameWorldManager.GetBorn().SetAllowMove(true);
		accelerometerSprite.Disable();
		
		// Each re-added element is force-hidden and then told to Show, so it starts from hidden.
		hudManager.AddHudElement("HudSlider");	
		hudManager.GetHudElement("HudSlider").ForceHide();
		hudManager.GetHudElement("HudSlider").Show();
		
		hudManager.AddHudElement("HudPause");	
		hudManager.GetHudElement("HudPause").ForceHide();
		hudManager.GetHudElement("HudPause").Show();
		
		hudFocusLightSpark.ForceHide();
		
		activateDealyedFocusPoint = true;
	}
	protected override void SetupActiveAccelerometer()
	{
		gameWorldManager.GetBorn().SetAllowMove(true);
		accelerometerSprite.Enable();
		accelerometerSprite.SetAnimation("MoveTutorial");
		
		hudFocusLightSpark.ForceHide();
		
		currentAlpha = 0.0f;
		showSpriteAlpha = true;
		
		hudManager.AddHudElement("HudPause");
		hudManager.GetHudElement("HudPause").ForceHide();
		hudManager.GetHudElement("HudPause").Show();
	}
	protected override void SetupActiveAccelerometerWithJump()
	{
		SetupActiveAccelerometer();
	}
	
	protected override void SetupDisactivatedTwoFingers()
	{
		gameWorldManager.GetBorn().SetAllowMove(true);
		accelerometerSprite.Disable();
		
		hudFocusLightSpark.Hide();
		
		currentAlpha = 0.0f;
		
		hudSlider.ForceShow();
	}
	protected override void SetupDisactivatedAccelerometer()
	{
		gameWorldManager.GetBorn().SetAllowMove(true);
		// If the hint sprite is already fully transparent it is disabled at once. Otherwise
		// hideSpriteAlpha is set and the sprite stays enabled.
		if(currentAlpha == 0)
			accelerometerSprite.Disable();
		else
			hideSpriteAlpha = true;
		
		hudFocusLightSpark.ForceHide();
	}
	protected override void SetupDisactivatedAccelerometerWithJump()
	{
		SetupDisactivatedAccelerometer();
	}
	
	/// <summary>
	/// Returns the screen position 8 world units below the slider, normalized by screen size to
	/// 0..1. A point at (480, 320) on a 960 x 640 screen gives (0.5, 0.5).
	/// </summary>
	protected override Vector2 CalculateFocusPosition()
	{
		Vector2 pos = gameCamera.camera.WorldToScreenPoint((new Vector3(hudSlider.transform.position.x, 
																		hudSlider.transform.position.y - 8, 
																		hudSlider.transform.position.z)));
			
		pos = new Vector2(pos.x/Screen.width, pos.y/Screen.height);
		
		return pos;	
	}
}
