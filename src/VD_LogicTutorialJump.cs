/*
 * Teaches jumping. Before activation, jumping is not allowed and the jump HUD is hidden. On
 * activation, jumping is allowed and the tutorial shows either the jump button with a delayed
 * spark or, in Accelerometer mode, a sprite animation that fades in. After deactivation the hints
 * are hidden and jumping stays allowed. AccelerometerWithJump reuses the two-finger hooks.
 */
using UnityEngine;

public class VD_LogicTutorialJump : VD_LogicTutorialControls
{
	protected override void SetupNotInitializedTwoFingers()
	{
		gameWorldManager.GetBorn().SetAllowJump(false);
		accelerometerSprite.Disable();
		hudManager.RemoveHudElement("HudJump");
	}
	
	protected override void SetupNotInitializedAccelerometer()
	{
		gameWorldManager.GetBorn().SetAllowJump(false);
		accelerometerSprite.Disable();
	}
	
	protected override void SetupNotInitializedAccelerometerWithJump()
	{
		SetupNotInitializedTwoFingers();
	}
	
	protected override void SetupActiveTwoFingers()
	{
		gameWorldManager.GetBorn().SetAllowJump(true);
		accelerometerSprite.Disable();
		hudManager.AddHudElement("HudJump");
		hudFocusLightSpark.ForceHide();
		activateDealyedFocusPoint = true;
	}
	
	protected override void SetupActiveAccelerometer()
	{
		gameWorldManager.GetBorn().SetAllowJump(true);
		accelerometerSprite.Enable();
		accelerometerSprite.SetAnimation("JumpTutorial");
		hudFocusLightSpark.ForceHide();
		currentAlpha = 0.0f;
		showSpriteAlpha = true;
	}
	
	protected override void SetupActiveAccelerometerWithJump()
	{
		SetupActiveTwoFingers();
	}
	
	protected override void SetupDisactivatedTwoFingers()
	{
		gameWorldManager.GetBorn().SetAllowJump(true);
		currentAlpha = 0.0f;
		accelerometerSprite.Disable();
		hudFocusLightSpark.Hide();
		hudJump.ForceShow();
	}
	
	protected override void SetupDisactivatedAccelerometer()
	{
		gameWorldManager.GetBorn().SetAllowJump(true);
		// A sprite that is already fully transparent is disabled at once. Otherwise it fades out,
		// and UpdateLogic disables it when the alpha reaches zero.
		if(currentAlpha == 0.0f)
		{
			accelerometerSprite.Disable();
		}
		else
		{
			hideSpriteAlpha = true;
		}
		hudFocusLightSpark.ForceHide();
	}
	
	protected override void SetupDisactivatedAccelerometerWithJump()
	{
		SetupDisactivatedTwoFingers();
	}
	
	protected override Vector2 CalculateFocusPosition()
	{
		// The focus is 5 world units below the jump HUD. The result is divided by the full screen
		// size, with no black-border correction.
		Vector2 pos = gameCamera.camera.WorldToScreenPoint(new Vector3(hudJump.transform.position.x, hudJump.transform.position.y - 5.0f, hudJump.transform.position.z));
		pos = new Vector2((pos.x) / Screen.width, (pos.y) / Screen.height);
		return pos;
	}
}
